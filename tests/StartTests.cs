/*
 * Checks the start screen: with no save the new game panel shows, and after an engine reset a save
 * marking new game as pressed opens the blip panel with its blops.
 */
using Xunit;

namespace Game.Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void NewPlayerSeesNewGamePanelAndReturningPlayerTheSavedBlops()
        {
            StartGame();
            Assert.Equal("NewGamePanel", Panel);
            Assert.Equal("New Game", Shown("NewGame"));

            UnityEngine.Engine.Reset();
            WriteSave(s => { s.hasPressedNewGame = true; s.numBlops = 7; });
            StartGame();
            Assert.Equal("BlipPanel", Panel);
            Assert.Equal("7", Shown("Blops"));
        }
    }
}
