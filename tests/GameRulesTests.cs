using System.Collections.Generic;
using System.Text.RegularExpressions;
using Obvaria.BlipBlop.Data;
using Obvaria.BlipBlop.Managers;
using SollaVik;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The rules the game jobs rest on: vault, offline credit, purchases, level-ups, bonuses, saving.
    /// </summary>
    public class GameRulesTests : GameTest
    {
        /// <summary>Makes the stored save look written seconds ago (0 seconds: no timestamp at all).</summary>
        private static void AgeSave(int seconds)
        {
            string json = Regex.Replace(PlayerPrefs.GetString("saveData"), "\"_saveTimestamp\":(\\d+)",
                m => "\"_saveTimestamp\":" + (seconds == 0 ? 0 : int.Parse(m.Groups[1].Value) - seconds));
            PlayerPrefs.SetString("saveData", json);
        }

        /// <summary>Runs frames until just after a whole second of game time, where frenzy is judged.</summary>
        private static void WaitForWholeSecond()
        {
            do Engine.Step(); while (Time.time % 1f > 0.02f);
        }

        private static void Taps(string name, int count)
        {
            for (int i = 0; i < count; i++) Tap(name);
        }

        [Fact]
        public void TimeAwayIsCreditedIntoTheVaultUpToItsSize()
        {
            // 105 s at 0.1 clicks a second of multiplier 3: floor(105 / 10) * 3 = 30 (up to 109 s give
            // the same, so a slow start does not change it).
            WriteSave(s => { s.hasPressedNewGame = true; s.autoBlipClicksPerSecond = 0.1f; s.multiplier = 3; s.storageVaultSize = 1000; s.storageVaultNumBlops = 90; });
            AgeSave(105);
            StartGame();
            Assert.Equal("120", Save.storageVaultNumBlops.ToString());

            Engine.Reset();
            WriteSave(s => { s.storageVaultSize = 100; s.storageVaultNumBlops = 90; });
            AgeSave(105);
            StartGame();
            Assert.Equal("100", Save.storageVaultNumBlops.ToString());
            Assert.Equal("100 / 100", Shown("Vault"));

            // A save without a timestamp is not credited.
            Engine.Reset();
            WriteSave(s => s.storageVaultNumBlops = 90);
            AgeSave(0);
            StartGame();
            Assert.Equal("90", Save.storageVaultNumBlops.ToString());
        }

        [Fact]
        public void FullVaultCountsItsClicksFromItsSize()
        {
            WriteSave(s => { s.hasPressedNewGame = true; s.autoBlipClicksPerSecond = 0.3f; s.storageVaultSize = 20; s.storageVaultNumBlops = 20; });
            StartGame();
            int clicks = -1;
            Messenger.AddListener<NStorageVaultEmptied>(m => clicks = m.numClicks);

            Tap("Vault");
            // floor(20 / 0.3) = 66 ticks, floor(66 * 0.3) = 19 clicks.
            Assert.Equal(19, clicks);
            Assert.Equal("20", Save.numBlops.ToString());
            Assert.Equal("0", Save.storageVaultNumBlops.ToString());

            // A vault that is not full counts the seconds since it was emptied: 100 s at 0.3 a
            // second are 30 clicks.
            Save._storageVaultTimestamp -= 100;
            Save.StorageVaultEmptyComplete(5);
            Assert.Equal(30, clicks);

            // A full vault past the int range: a rate of zero counts no clicks, and one tick below
            // one blop (2 a second of 1 blop) ends at the int limit.
            Save.autoBlipClicksPerSecond = 0f;
            Save.storageVaultSize = 3000000000L;
            Save.StorageVaultEmptyComplete(3000000000L);
            Assert.Equal(0, clicks);
            Save.autoBlipClicksPerSecond = 2f;
            Save.StorageVaultEmptyComplete(3000000000L);
            Assert.Equal(int.MaxValue, clicks);
        }

        [Fact]
        public void PurchaseWithTooFewBlopsIsRefused()
        {
            WriteSave(s => { s.hasPressedNewGame = true; s.numBlops = 49; s.numLifetimeBlops = 60; });
            StartGame();

            Tap("BuyVault");
            Wait(0.3f);
            Assert.Equal(("49", "50"), (Shown("Blops"), Shown("VaultCost")));
            Assert.Equal("49", Save.numBlops.ToString());
            Assert.Equal("0", Save.storageVaultSize.ToString());
            Assert.False(Save.storageVaultSizeIsFirstBought);
            Assert.Null(Shown("Vault"));
        }

        [Fact]
        public void LevelUpRaisesOneLevelAndIgnoresAnEarlyClose()
        {
            // 19 + 30 = 49 passes level 2 (20) and would pass level 3 (22), but the total restarts at 0.
            WriteSave(s => { s.hasPressedNewGame = true; s.numTotalBlops = 19; s.multiplier = 30; });
            StartGame();
            Tap("Blip");
            Wait(0.6f);
            Assert.Equal(2, Save.levelRank);
            Assert.Equal("0", Save.numTotalBlops.ToString());
            Assert.Equal("30", Save.numBlops.ToString());

            // The show takes 1 s; a close tap before it ends is dropped, not kept for later.
            Wait(0.1f);
            Tap("Close");
            Wait(1.5f);
            Assert.Equal("LevelReachedPanel", Panel);
        }

        [Fact]
        public void LevelHundredShowsTheMaxLevelPanelAndUnlocksPrestige()
        {
            // Level 100 needs 20 * 1.1^98, about 227000 blops: one blip of a million passes it.
            WriteSave(s => { s.hasPressedNewGame = true; s.levelRank = 99; s.multiplier = 1000000; });
            StartGame();
            List<string> sounds = GameFlowTests.PlayedSounds();
            Tap("Blip");
            Wait(2f);
            Assert.Equal(100, Save.levelRank);
            Assert.Equal("LevelReachedPanel", Panel);
            Assert.Equal("Max level!", Shown("Title"));
            Assert.Contains("SFX/PrestigeUnlock", sounds);

            Tap("Close");
            Wait(1.5f);
            Assert.Equal("BlipPanel", Panel);
        }

        [Fact]
        public void FastTappingRaisesFrenzyAndSlowTappingDropsIt()
        {
            // Level 51 needs far more than these taps give.
            WriteSave(s => { s.hasPressedNewGame = true; s.levelRank = 50; s.multiplier = 10; });
            StartGame();
            WaitForWholeSecond();
            Taps("Blip", 12);
            Wait(1f);
            Assert.Equal("Frenzy bonus  +35%", Shown("FrenzyBonusText"));
            Assert.Equal("120", Save.numBlops.ToString());

            // At frenzy 1 a blip gives (10 * 1350 + 500) / 1000 = 14.
            Taps("Blip", 12);
            Wait(1f);
            Assert.Equal("Frenzy bonus  +70%", Shown("FrenzyBonusText"));
            Assert.Equal((120 + 12 * 14).ToString(), Save.numBlops.ToString());

            // A second with fewer than baseClickRateNormal (2) taps drops it to 0.
            Tap("Blip");
            Wait(1f);
            Assert.Null(Shown("FrenzyBonusText"));
        }

        [Fact]
        public void BlipGainAddsThePrestigeBonusAndTheLevelUpBonusWhileItLasts()
        {
            // Prestige rank 1 gives 0.1; level 3 needs 26, level 4 (int) (20 * 1.2) * 1.21 = 29.
            WriteSave(s => { s.hasPressedNewGame = true; s.levelRank = 2; s.prestigeRank = 1; s.numTotalBlops = 20; s.multiplier = 10; });
            StartGame();
            Tap("Blip");
            Wait(0.6f);
            // (10 * 1100 + 500) / 1000 = 11, which reaches level 3 and starts the level-up bonus.
            Assert.Equal("11", Save.numBlops.ToString());
            Assert.Equal(3, Save.levelRank);

            Tap("Blip");
            Wait(0.6f);
            // (10 * (1000 + 100 + 500) + 500) / 1000 = 16.
            Assert.Equal("27", Save.numBlops.ToString());

            Wait(12f);
            Tap("Blip");
            Wait(0.6f);
            Assert.Equal("38", Save.numBlops.ToString());
        }

        [Fact]
        public void ReturningPrestigePlayerSeesThePrestigeBonus()
        {
            WriteSave(s => { s.hasPressedNewGame = true; s.levelRank = 2; s.prestigeRank = 1; });
            StartGame();
            Assert.Equal("Prestige bonus  +10%", Shown("PrestigeBonusText"));
        }

        [Fact]
        public void AutosaveOnlyWhenCountsChangedAndDeletedSaveStartsANewGame()
        {
            WriteSave(s => s.hasPressedNewGame = true);
            StartGame();
            SaveManager.DeleteSaveData();
            Assert.False(PlayerPrefs.HasKey("saveData"));

            // The first autosave check at 60 s finds nothing changed.
            Wait(61f);
            Assert.False(PlayerPrefs.HasKey("saveData"));

            // The check at 120 s saves the blip.
            Tap("Blip");
            Wait(60f);
            Assert.Contains("\"_numBlopsSerialized\":\"1\"", PlayerPrefs.GetString("saveData"));

            SaveManager.DeleteSaveData();
            Engine.Reset();
            StartGame();
            Assert.Equal("NewGamePanel", Panel);
            Assert.Equal("0", Save.numBlops.ToString());
        }
    }
}
