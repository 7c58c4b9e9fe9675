/*
 * Drives the game as a player would and checks the result on screen and in the save. Each test
 * seeds the save with WriteSave, or uses StartNewGame, then starts the game, taps controls by
 * their object names and lets frame time pass with Wait. It then checks the names and texts that
 * Shown and Panel report, the fields of Save and the JSON kept under "saveData" in PlayerPrefs.
 * Messenger listeners count or collect the game's messages and sounds. Shown gives null for a
 * control that is not showing, so Assert.Null means that control is hidden.
 */
using System.Collections.Generic;
using System.Linq;
using Obvaria.BlipBlop.Data;
using SollaVik;
using UnityEngine;
using Xunit;
using static SollaVik.Audio.AudioMessages;

namespace Game.Tests
{
    /// <summary>
    /// One test a game job (2 to 10 of JOBS.md), through the player's taps and screen and the save.
    /// </summary>
    public class GameFlowTests : GameTest
    {
        /// <summary>The paths of the sounds played from now on.</summary>
        internal static List<string> PlayedSounds()
        {
            // The list is filled by the listener as each later CPlayAudio message arrives, so call
            // this before the taps whose sounds are checked.
            List<string> paths = new List<string>();
            Messenger.AddListener<CPlayAudio>(m => paths.Add(m.path));
            return paths;
        }

        [Fact]
        public void NewGameStopsTheMenuMusicAndShowsTheBlipPanel()
        {
            StartGame();
            List<string> stopped = new List<string>();
            // Collects the path of each CStopAudio message sent after the game has started.
            Messenger.AddListener<CStopAudio>(m => stopped.Add(m.path));

            Tap("NewGame");
            // The flag is set when the tap timeline (0.5 s) ends, not at the tap.
            Assert.False(Save.hasPressedNewGame);
            // The menu music is stopped at the tap itself, before the timeline ends, and it is the
            // only sound stopped.
            Assert.Equal(new[] { "SFX/mus_menu" }, stopped);
            // Two seconds is well past the 0.5 s tap timeline and the panel change that follows
            // it.
            Wait(2f);
            Assert.True(Save.hasPressedNewGame);
            Assert.Equal("BlipPanel", Panel);
            Assert.Null(Shown("NewGame"));
            Assert.Equal("Tap to blip", Shown("Blip"));
        }

        [Fact]
        public void BlipAddsTheMultiplierWhenItsParticleLands()
        {
            // With a multiplier of 3, a single blip is worth 3 blops, so the effect of the
            // multiplier can be told apart from one blop.
            WriteSave(s => { s.hasPressedNewGame = true; s.multiplier = 3; });
            StartGame();
            int triggered = 0;
            Messenger.AddListener<NBlipTriggered>(m => triggered++);

            Tap("Blip");
            // NBlipTriggered is sent once, at the tap, while the blop count shown is still
            // unchanged.
            Assert.Equal(1, triggered);
            Assert.Equal("0", Shown("Blops"));
            // The blops are added only when the particle lands, within 0.6 s of the tap, and the
            // lifetime and level totals both grow by the multiplier.
            Wait(0.6f);
            Assert.Equal("3", Shown("Blops"));
            Assert.Equal("3", Save.numLifetimeBlops.ToString());
            Assert.Equal("3", Save.numTotalBlops.ToString());
        }

        [Fact]
        public void LevelTwoResetsTheTotalAndShowsLevelReachedUntilClosed()
        {
            // 19 blops puts the level total one blip short, so the single blip below crosses to
            // level 2.
            WriteSave(s => { s.hasPressedNewGame = true; s.numBlops = 19; s.numTotalBlops = 19; });
            StartGame();
            List<string> sounds = PlayedSounds();

            Tap("Blip");
            Wait(0.6f);
            Assert.Equal(2, Save.levelRank);
            // A level-up starts the level total again from 0.
            Assert.Equal("0", Save.numTotalBlops.ToString());
            Assert.Equal("LevelReachedPanel", Panel);
            // The level-up bonus text shows at once with the level-up, while the level-reached
            // panel is still coming in.
            Assert.Equal("Level-up bonus  +50% for 10 s", Shown("LevelUpBonusText"));
            Assert.Contains("SFX/GreatJob", sounds);

            // After another second the panel's title and body are up and the Blip button is hidden
            // behind it.
            Wait(1f);
            Assert.Null(Shown("Blip"));
            Assert.Equal("Level up!", Shown("Title"));
            Assert.Equal("You reached level 2. Tap your level to see your progress.", Shown("Body"));
            Tap("Close");
            Wait(2f);
            // Closing the panel and waiting 2 s returns to the blip panel, where the Blip button
            // can be tapped again.
            Assert.Equal("BlipPanel", Panel);
            Assert.Equal("Tap to blip", Shown("Blip"));
            Tap("Blip");
            // The level widget, hidden at level 1, shows once the panel has hidden.
            Assert.Equal("LEVEL 2", Shown("LevelText"));
            // The star flies from the panel to the level widget as the panel hides.
            Assert.Contains("SFX/PrestigeStarFromCenterToCornerTransition", sounds);
            // Its box background, faded out by the hide, is opaque again for the next showing.
            Assert.Equal(1f, Object.FindObjectOfType<Obvaria.BlipBlop.UI.Panels.LevelReachedPanel>().GetComponentsInChildren<UnityEngine.UI.Image>(true).Single(i => i.name == "BoxBackground").color.a);
        }

        [Fact]
        public void LevelWidgetOpensAndClosesTheLevelPrestigeInfo()
        {
            // Level 2 with 5 of the blops needed for level 3, and 25 lifetime blops for the blops
            // counter.
            WriteSave(s => { s.hasPressedNewGame = true; s.levelRank = 2; s.numTotalBlops = 5; s.numLifetimeBlops = 25; });
            StartGame();

            Tap("PrestigeLevel");
            Wait(2f);
            Assert.Equal("LevelPrestigeInfoPanel", Panel);
            Assert.Equal("Level 2", Shown("LevelCounter"));
            // Level 3 needs 20 * 1.1 = 22 blops.
            Assert.Equal("5 / 22", Shown("LevelProgress"));
            Assert.Equal("25", Shown("BlopsCounter"));
            Assert.Equal("Prestige rank 0", Shown("PrestigeRank"));
            Assert.Equal("Prestige unlocks at level 100", Shown("PrestigeLockedText"));
            // Below level 100 only the locked text shows and the Prestige button is hidden.
            Assert.Null(Shown("Prestige"));
            Assert.Null(Shown("Blip"));

            // A second tap on the level widget closes the info panel, so the widget toggles it.
            Tap("PrestigeLevel");
            Wait(2f);
            Assert.Equal("BlipPanel", Panel);
            Assert.Equal("Tap to blip", Shown("Blip"));
            Tap("Blip");

            Tap("PrestigeLevel");
            Wait(2f);
            // This time the panel is closed by its Close button instead of by the widget.
            Tap("Close");
            Wait(2f);
            Assert.Equal("BlipPanel", Panel);
            Assert.Null(Shown("LevelCounter"));

            // After a close by its button, one tap opens it again.
            Tap("PrestigeLevel");
            Wait(2f);
            Assert.Equal("LevelPrestigeInfoPanel", Panel);
        }

        [Fact]
        public void PrestigeAtMaxLevelResetsProgressAndRaisesTheBonus()
        {
            WriteSave(s =>
            {
                // Level 100 unlocks prestige; every bought upgrade is set so that the reset of
                // each one can be checked.
                s.hasPressedNewGame = true; s.levelRank = 100; s.prestigeRank = 1; s.numBlops = 500; s.numLifetimeBlops = 900;
                s.multiplier = 4; s.multiplierIndex = 1; s.multiplierIsFirstBought = true;
                s.autoBlipClicksPerSecond = 1f; s.autoBlipClicksPerSecondIsFirstBought = true;
                s.storageVaultSize = 20; s.storageVaultNumBlops = 7; s.storageVaultSizeIsFirstBought = true;
            });
            StartGame();
            Tap("PrestigeLevel");
            Wait(2f);
            // At level 100 the Prestige button shows in place of the level progress.
            Assert.Equal("Prestige", Shown("Prestige"));
            Assert.Null(Shown("LevelProgress"));

            // The prestige is applied on the tap itself, with no wait, and the save is written at
            // once.
            Tap("Prestige");
            Assert.Equal(2, Save.prestigeRank);
            // The level returns to 2, not 1, while lifetime blops are kept.
            Assert.Equal(2, Save.levelRank);
            Assert.Equal("0", Save.numBlops.ToString());
            Assert.Equal("900", Save.numLifetimeBlops.ToString());
            Assert.Equal("1", Save.multiplier.ToString());
            // Both upgrade indexes return to 1 and each first-bought flag is cleared, so the shop
            // offers its first items again.
            Assert.Equal(1ul, Save.multiplierIndex);
            Assert.False(Save.multiplierIsFirstBought);
            Assert.Equal(0f, Save.autoBlipClicksPerSecond);
            Assert.False(Save.autoBlipClicksPerSecondIsFirstBought);
            Assert.Equal("0", Save.storageVaultSize.ToString());
            Assert.Equal("0", Save.storageVaultNumBlops.ToString());
            Assert.Equal(1ul, Save.storageVaultSizeIndex);
            Assert.False(Save.storageVaultSizeIsFirstBought);
            Assert.Contains("\"_prestigeRank\":2", PlayerPrefs.GetString("saveData"));

            Wait(2f);
            Assert.Equal("LEVEL 2", Shown("LevelText"));
            Assert.Equal("Prestige rank 2", Shown("PrestigeRank"));
            // Rank 2 is one above the start rank 1: 0.1 + 1 * 1.05 = 115 %.
            Assert.Equal("Prestige bonus  +115%", Shown("PrestigeBonusText"));
            // Level 3 at rank 2: (int) (20 * 1.4) = 28, times 1.1 = 30.8, rounded 31.
            Assert.Equal("0 / 31", Shown("LevelProgress"));
            Assert.Null(Shown("Prestige"));
            // The multiplier offer is back to its first step: 2 for 50 blops.
            Assert.Equal("2", Shown("NextMultiplier"));
            Assert.Equal("50", Shown("MultiplierCost"));
            // The vault and auto-blip are hidden again because their purchases were reset.
            Assert.Null(Shown("Vault"));
            Assert.Null(Shown("AutoBlipLabel"));
        }

        [Fact]
        public void ShopSpendsBlopsOnTheNextMultiplier()
        {
            WriteSave(s => { s.hasPressedNewGame = true; s.numBlops = 60; s.numLifetimeBlops = 60; });
            StartGame();
            Assert.Equal("2", Shown("NextMultiplier"));
            // 2 * 12 * 2 = 48 folds to 50.
            Assert.Equal("50", Shown("MultiplierCost"));

            Tap("BuyMultiplier");
            Wait(0.3f);
            // 60 blops less the 50 paid leaves 10.
            Assert.Equal("10", Shown("Blops"));
            Assert.Equal("2", Save.multiplier.ToString());
            // Index 1: round(1.2) + 1 + 2 = 4 for 50 * round(1.44) + 50 = 100.
            Assert.Equal("4", Shown("NextMultiplier"));
            Assert.Equal("100", Shown("MultiplierCost"));
            // The upgrade flight has started and fired its tumbler.
            Assert.Equal("FireShopTumbler", System.Array.Find(Object.FindObjectsOfType<Animator>(), a => a.name == "Tumbler").LastTrigger);
        }

        [Fact]
        public void AutoBlipFillsTheVaultAndATapEmptiesIt()
        {
            // Exactly enough blops to buy both the vault and auto-blip, so the shown count ends at
            // 0.
            WriteSave(s => { s.hasPressedNewGame = true; s.numBlops = 100; s.numLifetimeBlops = 100; });
            StartGame();
            int emptied = 0;
            Messenger.AddListener<NStorageVaultEmptied>(m => emptied++);

            Tap("BuyVault");
            Wait(0.3f);
            // The bought vault holds 20 blops and starts empty.
            Assert.Equal("0 / 20", Shown("Vault"));
            Tap("BuyAutoBlip");
            Wait(0.3f);
            Assert.Equal("Auto-blip is filling the vault", Shown("AutoBlipLabel"));
            Assert.Equal("0", Shown("Blops"));

            // One click a second, of multiplier 1.
            Wait(3.5f);
            // 3.5 s at one click a second gives 3 whole clicks, each adding one blop to the vault.
            Assert.Equal("3 / 20", Shown("Vault"));
            // A tap moves the vault's blops to the blop count, empties the vault and sends
            // NStorageVaultEmptied once.
            Tap("Vault");
            Assert.Equal("3", Shown("Blops"));
            Assert.Equal("0 / 20", Shown("Vault"));
            Assert.Equal(1, emptied);
        }

        [Fact]
        public void PauseSavesAndTheNextStartLoads()
        {
            StartNewGame();
            Tap("Blip");
            Wait(0.6f);

            // Pausing the app writes the save to PlayerPrefs; the blop count is stored as the
            // string "1".
            Engine.SendApplicationPause(true);
            string json = PlayerPrefs.GetString("saveData");
            Assert.Contains("\"_hasPressedNewGame\":true", json);
            Assert.Contains("\"_numBlopsSerialized\":\"1\"", json);

            // Engine.Reset and a second StartGame stand for a new launch, which must read the game
            // back from that saved JSON.
            Engine.Reset();
            StartGame();
            Assert.Equal("BlipPanel", Panel);
            Assert.Equal("1", Shown("Blops"));
        }

        [Fact]
        public void BonusTextsShowAfterALevelUpAndFadeOnOpen()
        {
            // Level 3 at prestige rank 1 needs (int) (20 * 1.2) * 1.1 = 26.4, rounded 26.
            WriteSave(s => { s.hasPressedNewGame = true; s.levelRank = 2; s.prestigeRank = 1; s.numTotalBlops = 25; });
            StartGame();
            Tap("Blip");
            Wait(0.6f);
            Assert.Equal(3, Save.levelRank);
            // At prestige rank 1, the start rank, the bonus is 0.1 + 0 * 1.05 = 10 %.
            Assert.Equal("Prestige bonus  +10%", Shown("PrestigeBonusText"));
            // The countdown shows one second less than startBonusDuration at once.
            Assert.Equal("Level-up bonus  +50% for 10 s", Shown("LevelUpBonusText"));
            Wait(3f);
            // Three seconds later the countdown has dropped by 3, from 10 s to 7 s.
            Assert.Equal("Level-up bonus  +50% for 7 s", Shown("LevelUpBonusText"));
            // Eleven seconds after the level-up the bonus has run out and its text is hidden.
            Wait(8f);
            Assert.Null(Shown("LevelUpBonusText"));

            BonusTextController bonus = Object.FindObjectOfType<BonusTextController>();
            // Opening the bonus text controller hides the prestige bonus text within 0.1 s, and
            // Close brings it back.
            bonus.Open();
            Wait(0.1f);
            Assert.Null(Shown("PrestigeBonusText"));
            bonus.Close();
            Wait(0.1f);
            Assert.Equal("Prestige bonus  +10%", Shown("PrestigeBonusText"));
        }
    }
}
