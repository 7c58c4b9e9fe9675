/*
 * Tests the rules of the messenger, the panel history, the text lookup and the platform reports by
 * driving each one and checking logs, history strings and reported values. The messenger tests
 * record which listeners ran and in what order, and how a listener's exception is handled. The
 * panel tests read the history as panel names joined by commas. The game center test moves
 * simulated time with Wait, so the five-second gap between checks and the one-minute purchase
 * window can be traced with exact numbers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Obvaria.BlipBlop.Managers;
using Obvaria.BlipBlop.UI.Panels;
using SollaVik;
using SollaVik.Localisation;
using SollaVik.UI;
using SollaVik.UI.Panels;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public partial class MessengerTests
    {
        [Fact]
        public void FiltersCompareReferencesAndConditionsAreCheckedAtDispatch()
        {
            var log = new List<string>();
            // Boxed once, so the filtered listener matches only a dispatch that passes this same
            // reference. An equal value in a new box does not match.
            object key = 1;
            bool open = false;
            Messenger.AddListener<Ping>(m => log.Add("filtered"), key);
            Messenger.AddListener<Ping>(m => log.Add("conditional"), null, () => open);
            Messenger.AddListener<Ping>(m => log.Add("any"));
            Messenger.Dispatch(new Ping(), 1); // another box of 1
            // With no filter, the filtered listener is skipped as well, and the closed condition
            // skips the conditional one, so only "any" runs.
            Messenger.Dispatch(new Ping());
            open = true;
            // The condition is read now, not when the listener was added, so the open flag lets
            // "conditional" run, and the same key reference lets "filtered" run.
            Messenger.Dispatch(new Ping(), key);
            // Each dispatch runs the listeners newest first.
            Assert.Equal(new[] { "any", "any", "any", "conditional", "filtered" }, log);
        }

        [Fact]
        public void PersistentListenersSurviveResetAndRemoveListenerRemovesBothKinds()
        {
            var log = new List<string>();
            // A single delegate instance, so the repeated AddListener matches it and
            // RemoveListener can find it in both the scene list and the persistent list.
            Messenger.MessageDelegate<Ping> both = m => log.Add("both");
            Messenger.AddListener(both);
            Messenger.AddListener(both); // ignored
            Messenger.AddPersistentListener(both);
            Messenger.AddListener<Ping>(m => log.Add("scene"));
            Messenger.AddPersistentListener<Ping>(m => log.Add("persistent"));
            Messenger.Dispatch(new Ping());
            Messenger.ResetAllListeners();
            Messenger.Dispatch(new Ping());
            Messenger.AddListener(both);
            Messenger.RemoveListener(both);
            Messenger.Dispatch(new Ping());
            // The first dispatch runs the scene listeners newest first (scene, both), then the
            // persistent ones newest first (persistent, both). After the reset only the persistent
            // pair runs. After RemoveListener only "persistent" is left.
            Assert.Equal(new[] { "scene", "both", "persistent", "both", "persistent", "both", "persistent" }, log);
        }

        [Fact]
        public void SceneListenerFaultIsLoggedButPersistentListenerFaultReachesCaller()
        {
            var log = new List<string>();
            // The error stream is kept so the finally block can put it back after the scene fault
            // is captured in err.
            TextWriter stderr = Console.Error;
            var err = new StringWriter();
            Console.SetError(err);
            try
            {
                Messenger.AddListener<Ping>(m => log.Add("next"));
                // Added last, so it runs first. Its exception is written to the error stream, and
                // "next" still runs.
                Messenger.AddListener<Ping>(m => throw new InvalidOperationException("scene fault"));
                Messenger.Dispatch(new Ping());
            }
            finally { Console.SetError(stderr); }
            Assert.Contains("scene fault", err.ToString());
            Assert.Equal(new[] { "next" }, log);

            Messenger.AddPersistentListener<Ping>(m => log.Add("not reached"));
            Messenger.AddPersistentListener<Ping>(m => throw new InvalidOperationException("persistent fault"));
            // The newest persistent listener throws first, so "not reached" never runs. The scene
            // listener still ran before it, which adds the second "next".
            Assert.Equal("persistent fault", Assert.Throws<InvalidOperationException>(() => Messenger.Dispatch(new Ping())).Message);
            Assert.Equal(new[] { "next", "next" }, log);
        }
    }

    public partial class PanelTests
    {
        [Fact]
        public void HistorySkipsOnlyARepeatOfTheNewestAndGoBackNeedsTwoEntries()
        {
            StartNewGame();
            UI.Show<LevelPrestigeInfoPanel>();
            UI.Hide<LevelPrestigeInfoPanel>(); // the top of the stack goes: the game is current again
            Assert.Equal("BlipPanel", Panel);
            UI.Show<LevelPrestigeInfoPanel>(); // a repeat of the newest entry
            UI.Show<SplashPanel>(); // hides the info panel
            UI.Hide<SplashPanel>();
            UI.Show<LevelPrestigeInfoPanel>(); // A, B, A is kept
            Assert.Equal("NewGamePanel,BlipPanel,LevelPrestigeInfoPanel,SplashPanel,LevelPrestigeInfoPanel", History());

            UI.PastePanelHistory(new List<BasePanel> { UI.GetPanel<BlipPanel>() });
            // With only one entry in the history, GoBack does nothing: the history stays the same
            // and the info panel is still current and showing.
            UI.GoBack();
            Wait(1.1f);
            Assert.Equal("BlipPanel", History());
            Assert.Equal("LevelPrestigeInfoPanel", Panel);
            Assert.True(UI.GetPanel<LevelPrestigeInfoPanel>().isShowing);

            // A panel shown again from lower in the stack moves to its top: hidden, it is no
            // longer current.
            SetField(UI.GetPanel<SplashPanel>(), "_isHidingOtherPanels", false);
            UI.Show<SplashPanel>();
            UI.Show<LevelPrestigeInfoPanel>();
            UI.Hide<LevelPrestigeInfoPanel>();
            Assert.Equal("SplashPanel", Panel);
        }
    }

    public class TextRuleTests : SystemsTest
    {
        [Fact]
        public void MissingKeyGivesEmptyTextAndNextLanguageWraps()
        {
            // A key path with no text returns an empty string rather than failing.
            Assert.Equal("", LocalisationManager.GetTextDataFromUI(new List<string> { "panels", "nowhere" }));
            Assert.Equal("ar-SA", LocalisationManager.GetNextLanguage()); // after en-US, the first
            LocalisationManager.currentLang = "tr-TR"; // the last
            Assert.Equal("en-US", LocalisationManager.GetNextLanguage());
            // A code that is not in the list also gives en-US.
            LocalisationManager.currentLang = "xx-XX";
            Assert.Equal("en-US", LocalisationManager.GetNextLanguage());
            // Put back so later tests see English.
            LocalisationManager.currentLang = "en-US";
        }
    }

    public class GameCenterRuleTests : SystemsTest
    {
        [Fact]
        public void ChecksRunAtMostEveryFiveSecondsPurchasesCountForAMinuteAndPrestigeIsSentOnlyWhenComplete()
        {
            // Loads the save first, so the Save fields that the following lines set exist before
            // GameCenter starts.
            SaveManager.Load(false);
            new GameObject("GameCenter").AddComponent<GameCenter>();
            Engine.Step(); // Start: signs in and listens
            Save.numLifetimeBlops = 3000;
            Save.numBlops = 1; // before 5 s: only counted
            Assert.False(Achievements().ContainsKey("blop_1"));
            Wait(5f);
            Save.numBlops = 2; // checked: 3000 lifetime blops
            Save.numLifetimeBlops = 9000;
            Save.numBlops = 3; // within 5 s of the last check
            // 3000 of 10000 lifetime blops gives 30%, and the blops board gets 3, in thousands.
            // The 9000 set next waits for the next check.
            Assert.Equal(30, Achievements()["blop_10k"], 3);
            Assert.Equal(new long[] { 3 }, Scores("blops"));
            Wait(5f);
            Save.numBlops = 4;
            // After the five-second wait this check sees 9000, so 90%, and the board gets 9.
            Assert.Equal(90, Achievements()["blop_10k"], 3);
            Assert.Equal(new long[] { 3, 9 }, Scores("blops"));

            // Purchases count for one minute: 6000 and 6000 more 61 s later are no investor, a
            // third 6000 within that minute is.
            Save.numBlops = 20000;
            Save.numBlops = 14000; // within 5 s of the last check: only counted
            Wait(61f);
            Save.numBlops = 8000;
            Assert.False(Achievements().ContainsKey("investor"));
            Wait(5f);
            // This third 6000 comes 5 s after the second, so the minute holds 12000 and investor
            // completes. The first, 66 s earlier, has left the window.
            Save.numBlops = 2000;
            Assert.Equal(100, Achievements()["investor"]);

            Save.prestigeRank = 4; // prestige_5 is at 80%, and no partial progress is sent
            Dictionary<string, double> got = Achievements();
            Assert.Equal(100, got["prestige_1"]);
            Assert.False(got.ContainsKey("prestige_5"));
            // The rank is reported with no wait, even though a blop check ran just before it.
            Assert.Equal(new long[] { 4 }, Scores("prestige"));

            // A lifetime total past the int range completes the billion.
            Wait(5f);
            // 3,000,000,000 is above int.MaxValue, 2,147,483,647, and the billion still completes.
            Save.numLifetimeBlops = 3000000000L;
            Save.numBlops = 1;
            Assert.Equal(100, Achievements()["blop_1b"]);
        }
    }
}
