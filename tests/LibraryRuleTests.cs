/*
 * Checks the game's numeric rules directly on settings objects and number types, without starting
 * the Main scene. The rules covered are level requirements, BigIntegerPow rounding, the folded
 * number sequence, upgrade and vault prices, ExtremelyBigCountingNumber arithmetic and postfixes,
 * prestige icons and bonuses, and BigInteger display text. Each settings test gets the shared save
 * from Settings.FreshSave, creates its ScriptableObject with Settings.Create, then sets save
 * fields before each query. The same settings object answers differently after each edit, so it
 * reads the live save on every call rather than a copy taken at creation.
 */
using System;
using Obvaria.BlipBlop;
using Obvaria.BlipBlop.Data;
using Obvaria.BlipBlop.Data.ScriptableObjects;
using ScottGarland;
using SollaVik.Utils;
using UnityEngine;
using Xunit;
using Big = Obvaria.BlipBlop.Data.ExtremelyBigCountingNumber;

namespace Game.Tests
{
    /// <summary>
    /// Inheriting GameTest gives each test its own empty PlayerPrefs file, so FreshSave starts from
    /// default save values.
    /// </summary>
    public class LibraryRuleTests : GameTest
    {
        [Fact]
        public void LevelRequirementsGrowWithPrestigeRank()
        {
            SaveData save = Settings.FreshSave();
            var level = Settings.Create<LevelSettings>();
            // GetNextLevelData answers for the rank after the current one, so asking about level
            // next means setting the rank to next - 1.
            string Requirement(int next) { save.levelRank = next - 1; return level.GetNextLevelData().levelRequirement.ToString(); }

            // Level 3 with no prestige is 100 x 1.1^1 = 110.
            Assert.Equal("110", Requirement(3));
            // Float path: 1.1^48 = 97.017 x 100. From a multiplier over 100 on, BigIntegerPow(1.1, 49)
            // = 107 (106.72 rounded) times 100.
            Assert.Equal("9702", Requirement(50));
            // 10700 rather than 10672 shows the power is rounded to a whole number before it is
            // multiplied by 100.
            Assert.Equal("10700", Requirement(51));

            save.prestigeRank = 5;
            // Raising the prestige rank alone changes nothing yet: the requirement is still 110.
            Assert.Equal("110", Requirement(3));
            // Initialise is what reads the prestige rank into the base, so it must run after the
            // rank changes.
            level.Initialise();
            // Rank 5 makes the base 100 x (1 + 5 x 0.2) = 200; the first level keeps 100.
            Assert.Equal("100", Requirement(2));
            // 200 x 1.1 = 220.
            Assert.Equal("220", Requirement(3));

            save.levelRank = 100;
            // Rank 100 has no next level, so the lookup gives null rather than a requirement.
            Assert.Null(level.GetNextLevelData());
        }

        [Fact]
        public void BigIntegerPowRoundsUpFromFortyFiveHundredths()
        {
            // Small path (base under 3, power under 15): plain rounding, 1.2^5 = 2.488.
            Assert.Equal("2", NumberUtils.BigIntegerPow(1.2f, 5).ToString());
            // Large path: two extra digits, up from .45: 3.67^2 = 13.4689, 3.22^2 = 10.3684, 1.5^15 = 437.89.
            Assert.Equal("14", NumberUtils.BigIntegerPow(3.67f, 2).ToString());
            // The fraction .3684 is under .45, so 10.3684 drops to 10, while 13.4689 above rose to
            // 14.
            Assert.Equal("10", NumberUtils.BigIntegerPow(3.22f, 2).ToString());
            // The same method also works as an extension call on the float.
            Assert.Equal("438", 1.5f.BigIntegerPow(15).ToString());
            // Power 0 on the large path gives 1.
            Assert.Equal("1", NumberUtils.BigIntegerPow(3f, 0).ToString());
            // A power that is negative as an int gives 0.
            Assert.Equal("0", NumberUtils.BigIntegerPow(2f, ulong.MaxValue).ToString());
        }

        [Fact]
        public void FoldedNumbersRoundToTheStepOfTheirBand()
        {
            Settings.WithSystem(system =>
            {
                // Steps of 1 below 15, 5 below 50, 10 below 100, on the first two or three digits.
                string Closest(long n) => system.GetClosestFoldedNumber(n).ToString();
                string Next(long n) => system.GetNextFoldedNumber(n).ToString();
                // 14 keeps its step of 1. The numbers 17 and 18 fall on either side of the
                // midpoint between 15 and 20. The numbers 62 and 96 round to the nearest ten.
                Assert.Equal(("14", "15", "20", "60", "100"), (Closest(14), Closest(17), Closest(18), Closest(62), Closest(96)));
                // Large numbers keep only their leading digits, so 123 becomes 120 and 987654
                // rounds up to a whole 1000000.
                Assert.Equal(("120", "1000000"), (Closest(123), Closest(987654)));
                // Next gives the following member of the sequence: 15 is followed by 20 because
                // the step becomes 5 there, and 50 is followed by 60 because it becomes 10.
                Assert.Equal(("10", "15", "20", "60", "110"), (Next(9), Next(14), Next(15), Next(50), Next(100)));
            });
        }

        [Fact]
        public void FoldedIndexCountsStepsOfTheSequence()
        {
            Settings.WithSystem(system =>
            {
                // Zero-based over 1..15, 20..50, 60..90, 100, 110..: every value its own index.
                int Index(long n, int start = -1) => system.GetFoldedIndex(n, start);
                // 1..15 are indices 0..14. 20..50 are 15..21. 60..90 are 22..25. 100 is 26, then
                // 110 is 27, so 150 is 31.
                Assert.Equal((0, 14, 26, 31), (Index(1), Index(15), Index(100), Index(150)));
                // A value below the given start counts as index 0.
                Assert.Equal(0, Index(5, 10));
                // From 50: 60, 70, 80, 90, 100.
                Assert.Equal(5, Index(100, 50));
                // These agree with the band sizes traced in Index(150): seven fives and four tens.
                Assert.Equal((15, 21, 25), (Index(20), Index(50), Index(90)));
            });
        }

        [Fact]
        public void UpgradePricesAfterTheFirstPurchase()
        {
            SaveData save = Settings.FreshSave();
            var multiplier = Settings.Create<BlipMultiplierUpgradeSettings>();
            // With the first purchase marked, the offer is worked out from the saved index instead
            // of being the first offer.
            save.multiplierIsFirstBought = true;
            (string, string) Multiplier(ulong saved) { save.multiplierIndex = saved; var d = multiplier.GetNextLevelData(); return (d.multiplier.ToString(), d.cost.ToString()); }
            // Index 40: 1.2^40 = 1470, + 40 + 2 = 1512, three digits kept; cost 1.2^41 = 1764 x 50 + 40 x 50
            // = 90250, two kept.
            Assert.Equal(("1510", "90000"), Multiplier(39));

            // The Main scene's auto-blip settings.
            var autoBlip = Settings.Create<AutoBlipSpeedUpgradeSettings>();
            autoBlip.startClicksPerSecond = 1f;
            autoBlip.clicksPerSecondMultiplier = 2f;
            autoBlip.startCost = 50;
            save.autoBlipClicksPerSecondIsFirstBought = true;
            AutoBlipSpeedUpgradeSettings.AutoBlipGameData AutoBlip(ulong saved) { save.autoBlipClicksPerSecondIndex = saved; return autoBlip.GetNextLevelData(); }
            // Saved index 0 gives the start speed of 1 click a second, so 1000 ms pass between
            // updates, at the start cost of 50.
            Assert.Equal((1f, 1000f, "50"), (AutoBlip(0).clicksPerSecond, AutoBlip(0).msBetweenUpdates, AutoBlip(0).cost.ToString()));
            // Index 8: log2(8) x log10(8) + 1; cost 1.2^8 x 50 = 214.99.
            Assert.Equal(3.70927f, AutoBlip(7).clicksPerSecond, 4);
            // 214.99 keeps two digits: 210.
            Assert.Equal("210", AutoBlip(7).cost.ToString());
            // Index 100: BigIntegerPow(1.2, 100) = 82817975, x 50.
            Assert.Equal("4100000000", AutoBlip(99).cost.ToString());
            // Index 97: 1.2^97 x 50 = 2396353429, past int's range, which the float path's cast must hold.
            Assert.Equal("2300000000", AutoBlip(96).cost.ToString());
            // A multiplier of 1 is no log base: the speed stays at the start speed.
            autoBlip.clicksPerSecondMultiplier = 1f;
            // The update interval also stays at 1000 ms, matching the unchanged speed.
            Assert.Equal((1f, 1000f), (AutoBlip(7).clicksPerSecond, AutoBlip(7).msBetweenUpdates));
        }

        [Fact]
        public void VaultUsesItsFixedStepTableThenTheMultipliers()
        {
            SaveData save = Settings.FreshSave();
            var vault = Settings.Create<StorageVaultUpgradeSettings>();
            vault.startSize = 20;
            vault.startCost = 50;
            vault.sizeMultiplier = 2f;
            vault.costMultiplier = 2f;
            // Each entry covers numSteps purchases, so these two entries span the first four
            // sizes.
            vault.fixedStepData.Add(new StorageVaultUpgradeSettings.FixedStepData { numSteps = 2, size = 20, cost = 50 });
            vault.fixedStepData.Add(new StorageVaultUpgradeSettings.FixedStepData { numSteps = 2, size = 100, cost = 200 });
            save.storageVaultSizeIsFirstBought = true;
            save.storageVaultSize = 20;
            (string, string) Next(ulong saved) { save.storageVaultSizeIndex = saved; var d = vault.GetNextLevelData(); return (d.size.ToString(), d.cost.ToString()); }

            // Sizes 20, 40, then the second entry's first step adds startSize (60), then its size (160);
            // costs are startCost plus the running total 50, 100, 300, 500.
            Assert.Equal(("40", "150"), Next(0));
            // Size 60; the cost is 50 plus the running total 300, after the second entry's first
            // 200.
            Assert.Equal(("60", "350"), Next(1));
            // 60 + 100 = 160; the cost is 50 + 500.
            Assert.Equal(("160", "550"), Next(2));
            // Past the table: 2^(index + 1) x startSize and x startCost; 2^15 x 50 = 1638400.
            Assert.Equal(("640", "1600"), Next(3));
            // Saved 13 is index 14, so 2^15 x 20 = 655360 for the size. The size is shown whole
            // while the cost 1638400 keeps two digits.
            Assert.Equal(("655360", "1600000"), Next(13));
            // A size multiplier of 1 keeps the current size past the table instead of dropping to
            // startSize.
            vault.sizeMultiplier = 1f;
            save.storageVaultSize = 160;
            // Past the table the size stays at the saved 160.
            Assert.Equal("160", Next(3).Item1);
        }

        [Fact]
        public void BigCountingNumberCarriesClampsAndDrops()
        {
            // 999 + 1 carries into the next thousand and shows as 1K.
            Assert.Equal("1K", new Big(999).Add(new Big(1)).ToString());
            Assert.Equal("999", Big.Parse("1K").Subtract(new Big(1)).ToString());
            // 500K x 4 is 2000K, which carries into 2M.
            Assert.Equal("2M", Big.Parse("500K").Multiply(new Big(4)).ToString());

            // A result below zero is clamped to 0, whether the numbers share a postfix or not.
            Assert.Equal("0", new Big(5).Subtract(new Big(7)).ToString());
            Assert.Equal("0", Big.Parse("2K").Subtract(Big.Parse("3K")).ToString());
            Assert.Equal("0", new Big(5).Subtract(Big.Parse("1K")).ToString());

            // Three thousands apart the 7 is the ninth decimal; four apart it is dropped.
            Assert.Equal("5.000000007B", Big.Parse("5B").Add(new Big(7)).number);
            // The 7 is dropped whichever side of the addition it is on, and in subtraction too.
            Assert.Equal("5T", Big.Parse("5T").Add(new Big(7)).number);
            Assert.Equal("5T", new Big(7).Add(Big.Parse("5T")).number);
            Assert.Equal("5T", Big.Parse("5T").Subtract(new Big(7)).number);
        }

        [Fact]
        public void BigCountingNumberPostfixesAndParsing()
        {
            // After T the postfixes are single letters from a (5) to z (30), then two letters from
            // aa (31).
            string[] postfixes = { "", "K", "M", "B", "T", "a", "z", "aa", "ab" };
            ulong[] thousands = { 0, 1, 2, 3, 4, 5, 30, 31, 32 };
            for (int i = 0; i < postfixes.Length; i++)
            {
                // Every pair converts both ways, including "" for 0.
                Assert.Equal(thousands[i], Big.GetThousands(postfixes[i]));
                Assert.Equal(postfixes[i], Big.GetPostfix(thousands[i]));
            }
            Assert.Equal("2aa", Big.Parse("2aa").ToString());

            // A comma is a decimal point; only the first number and its postfix count, without sign.
            Assert.Equal("1.5K", Big.Parse("1,5K").ToString());
            // Without a postfix the comma is still read as a decimal point and not as a thousands
            // separator; ToString(3) shows three decimals.
            Assert.Equal("1.234", Big.Parse("1,234").ToString(3));
            // Text before the number and the later "3K" are both ignored.
            Assert.Equal("12.5M", Big.Parse("score: 12.5M! 3K").ToString());
            Assert.Equal("3", Big.Parse("-3").ToString());
            Assert.Equal("0", Big.Parse("none").ToString());
            // The highscore text rounds 1.234567M to three decimals: 1.235M.
            Assert.Equal("1.235M", Big.Parse("1234567").ToHighscoreString());
            // 2^40 = 1099511627776, which ToString shows as 1.1T.
            Assert.Equal(("50B", "1.1T"), (Big.Parse("50000000000").ToString(), new Big(2).Pow(40).ToString()));
        }

        [Fact]
        public void PrestigeIconClampsToTheLastAndBonusCaps()
        {
            SaveData save = Settings.FreshSave();
            var prestige = Settings.Create<PrestigeSettings>();
            var icons = new[] { new Sprite(), new Sprite(), new Sprite() };
            prestige.prestigeIcons.AddRange(icons);
            save.prestigeRank = 2;
            // Rank 2 takes the third icon, and the next rank's icon is clamped to that same last
            // one.
            Assert.Same(icons[2], prestige.GetCurrentPrestigeIcon());
            Assert.Same(icons[2], prestige.GetNextPrestigeIcon());
            // 0.1 + 2 x 1.05 = 2.2.
            Assert.Equal(2.2f, prestige.GetCurrentData().bonusPercent, 4);

            // 0.1 + 9 x 1.05 = 9.55; 0.1 + 10 x 1.05 = 10.6 is capped at 10.
            save.prestigeRank = 9;
            Assert.Equal(9.55f, prestige.GetCurrentData().bonusPercent, 4);
            // The next data is for rank 10, whose bonus is capped.
            Assert.Equal(10f, prestige.GetNextLevelData().bonusPercent);

            prestige.prestigeIcons.Clear();
            // With no icons even the clamped index is out of range, and the lookup throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => prestige.GetCurrentPrestigeIcon());
        }

        [Fact]
        public void BigIntegerDisplayTruncatesAndKeepsSignificantDigits()
        {
            string Display(string n) => new BigInteger(n).ToDisplayString();
            // Digits are cut, not rounded: 1234 shows as 1.23K and 1999999 as 1.99M.
            Assert.Equal(("950", "1K", "1.23K", "1.2M", "1.99M"), (Display("950"), Display("1000"), Display("1234"), Display("1200000"), Display("1999999")));
            // 10^15 is five thousands, shown as 1a, the same postfix letters as the counting
            // number.
            Assert.Equal("1a", Display("1000000000000000"));

            string Keep(long n, int digits) => new BigInteger(n).ZeroOutInsignificantDigits(digits).ToString();
            // 1999 keeps three digits as 1990 rather than rounding up to 2000; 99 already fits in
            // two digits.
            Assert.Equal(("2300", "99", "1990"), (Keep(2345, 2), Keep(99, 2), Keep(1999, 3)));
        }
    }
}
