/*
 * Tests the engine-side helpers: counting numbers, first upgrade offers, radio button groups,
 * UIHelper event triggers and hit tests, and string, number, vector, camera, resource and logging
 * utilities. The Settings helper supplies what the settings objects read. FreshSave loads the
 * shared save from the test's PlayerPrefs file. WithSystem lends a SystemSettings and afterwards
 * clears one it made itself. Create builds ScriptableObjects with their field defaults. Component
 * tests invoke button or trigger callbacks directly and advance frames with Engine.Step so the
 * components can react.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Obvaria.BlipBlop.Data;
using Obvaria.BlipBlop.Data.ScriptableObjects;
using Obvaria.BlipBlop.Managers;
using SollaVik;
using SollaVik.UI;
using SollaVik.UI.Buttons;
using SollaVik.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The settings as the game reads them: the save from the test's fresh PlayerPrefs file, and the
    /// one SystemSettings (the Main scene's if it was made, else a new one, cleared again after).
    /// </summary>
    internal static class Settings
    {
        /// <summary>
        /// Returns SaveManager.saveData itself, the object the settings read, so a test's edits to
        /// it change their answers.
        /// </summary>
        internal static SaveData FreshSave()
        {
            SaveManager.Load(false);
            return SaveManager.saveData;
        }

        internal static void WithSystem(Action<SystemSettings> test)
        {
            // Only an instance made here is cleared afterwards; one that already existed stays in
            // place.
            bool made = SystemSettings.instance == null;
            SystemSettings system = made ? ScriptableObject.CreateInstance<SystemSettings>() : SystemSettings.instance;
            // The finally block still runs when an assertion throws, so a made instance is cleared
            // even when the test fails.
            try { test(system); }
            finally { if (made) typeof(SystemSettings).GetProperty("instance").SetValue(null, null); }
        }

        /// <summary>
        /// Each call gives a new object with its field defaults, so edits made in one test are not
        /// seen in another.
        /// </summary>
        internal static T Create<T>() where T : ScriptableObject => ScriptableObject.CreateInstance<T>();
    }

    public class LibraryTests : GameTest
    {
        /// <summary>
        /// A concrete subclass, so the generic reference field can be created with a path.
        /// </summary>
        private class TextReference : StringReferenceField<TextAsset> { }

        [Fact]
        public void BigCountingNumberParsesFormatsAndComputes()
        {
            var thousand = new ExtremelyBigCountingNumber(1500);
            var million = ExtremelyBigCountingNumber.Parse("2.5M");
            Assert.Equal("1.5K", thousand.ToString());
            Assert.Equal("2.5M", new ExtremelyBigCountingNumber(2.5, "M").ToString());
            // 0.5K is brought down to the plain number 500.
            Assert.Equal("500", new ExtremelyBigCountingNumber(0.5, "K").ToString());

            // 1.5K is 0.0015M next to 2.5M.
            Assert.Equal("2.5015M", million.Add(thousand).number);
            // 2.5 - 0.0015 = 2.4985.
            Assert.Equal("2.4985M", million.Subtract(thousand).number);
            // 1.5K x 2.5M = 3.75 x 10^9, which is 3.75B.
            Assert.Equal("3.75B", thousand.Multiply(million).ToHighscoreString());
            // Divide returns a plain double: 2500000 / 1500 = 1666.667.
            Assert.Equal(1666.667, million.Divide(thousand), 3);
            // 1500^2 = 2250000.
            Assert.Equal("2.25M", thousand.Pow(2).ToHighscoreString());
            Assert.True(million.IsGreaterThan(thousand));
            Assert.False(thousand.IsGreaterThan(million));
            Assert.Equal(3UL, ExtremelyBigCountingNumber.GetThousands("B"));
            Assert.Equal("T", ExtremelyBigCountingNumber.GetPostfix(4));
        }

        [Fact]
        public void SettingsGiveLevelRequirementsAndFirstUpgradeOffers()
        {
            Settings.WithSystem(_ =>
            {
                SaveData save = Settings.FreshSave();
                var level = Settings.Create<LevelSettings>();
                // At the default rank there is no current level data, but there is a next
                // requirement of 100.
                Assert.Null(level.GetCurrentLevelData());
                Assert.Equal("100", level.GetNextLevelData().levelRequirement.ToString());
                save.levelRank = 2;
                // At rank 2 the current requirement is the 100 that was first offered as the next
                // one.
                Assert.Equal("100", level.GetCurrentLevelData().levelRequirement.ToString());

                // The first offers: 2 x 12 s x 2 base clicks = 48 folds to 50; 2340 to 2500.
                var multiplier = Settings.Create<BlipMultiplierUpgradeSettings>().GetNextLevelData();
                Assert.Equal(("2", 12L, "50", 0UL), (multiplier.multiplier.ToString(), multiplier.time, multiplier.cost.ToString(), multiplier.index));
                var vaultSettings = Settings.Create<StorageVaultUpgradeSettings>();
                vaultSettings.startCost = 2340;
                var vault = vaultSettings.GetNextLevelData();
                // The default start size is 100.
                Assert.Equal(("100", "2500"), (vault.size.ToString(), vault.cost.ToString()));
                var autoBlip = Settings.Create<AutoBlipSpeedUpgradeSettings>().GetNextLevelData();
                Assert.Equal(("2000", 0.33f), (autoBlip.cost.ToString(), autoBlip.clicksPerSecond));
                // The interval is 1000 ms divided by the clicks a second, about 3030 ms.
                Assert.Equal(1000f / 0.33f, autoBlip.msBetweenUpdates);
            });
        }

        [Fact]
        public void RadioButtonKeepsOneSelectedPerGroup()
        {
            // A unique group id, so no group left in the static table by an earlier test is
            // reused.
            string group = "radio-" + Guid.NewGuid();
            RadioButton first = Radio(group), second = Radio(group);
            int clicks = 0;
            first.OnClick += _ => clicks++;
            second.OnClick += _ => clicks++;

            // The callback is invoked directly, then one frame runs before the checks.
            first.button.onClick.Invoke();
            Engine.Step();
            Assert.True(first.isSelected);
            // The selected button is made non-interactable.
            Assert.False(first.button.interactable);

            second.button.onClick.Invoke();
            Engine.Step();
            // This tap is on the already selected button.
            second.button.onClick.Invoke();
            // Thirty frames run before the colour checks.
            for (int i = 0; i < 30; i++) Engine.Step();
            Assert.Equal((false, true), (first.isSelected, second.isSelected));
            // The deselected button becomes interactable again and turns white; the selected one
            // is grey.
            Assert.Equal((true, false), (first.button.interactable, second.button.interactable));
            Assert.Equal(Color.white, first.GetComponent<Image>().color);
            Assert.Equal(Color.gray, second.GetComponent<Image>().color);
            // The tap on the selected button raised nothing.
            Assert.Equal(2, clicks);

            // A scene load destroys the buttons, which leave their group: selecting a new one no
            // longer touches the selected old one.
            SceneManager.RegisterScene("Empty", () => { });
            // The registered scene builds nothing, so loading it leaves only the objects created
            // afterwards.
            SceneManager.LoadScene("Empty");
            RadioButton third = Radio(group);
            third.button.onClick.Invoke();
            Engine.Step();
            // The old selection stays set because the destroyed button is no longer in the group.
            Assert.True(third.isSelected && second.isSelected);

            ((IDictionary)typeof(RadioButton).GetField("_groups", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Remove(group);

            // With no group id a radio button is selected alone.
            RadioButton alone = Radio(null);
            alone.button.onClick.Invoke();
            Engine.Step();
            // Without a group id the button is still selected by its own tap.
            Assert.True(alone.isSelected);
        }

        private static RadioButton Radio(string group)
        {
            var go = new GameObject("Radio");
            // The object is kept inactive while the private fields are set, so they are in place
            // before the component's Awake and OnEnable run on activation.
            go.SetActive(false);
            var radio = go.AddComponent<RadioButton>();
            typeof(RadioButton).GetField("_background", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(radio, go.AddComponent<Image>());
            if (group != null) typeof(RadioButton).GetField("_groupID", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(radio, group);
            go.SetActive(true);
            return radio;
        }

        [Fact]
        public void UIHelperAddsAndRemovesTriggerListenersAndFindsUIHits()
        {
            var go = new GameObject("Target");
            var image = go.AddComponent<Image>();
            int plain = 0;
            var got = new List<BaseEventData>();
            UIHelper.AddListener(image, EventTriggerType.PointerClick, () => plain++);
            UIHelper.AddListener(image, EventTriggerType.PointerClick, data => got.Add(data));
            UIHelper.AddListener(image, EventTriggerType.PointerDown, () => plain += 10);
            // AddListener put an EventTrigger on the object, which the test reads directly.
            var trigger = go.GetComponent<EventTrigger>();
            var click = new BaseEventData(null);
            // Invokes every click entry with the same event data, copying the list first.
            void Click() { foreach (var e in trigger.triggers.Where(e => e.eventID == EventTriggerType.PointerClick).ToList()) e.callback.Invoke(click); }

            Click();
            Assert.Equal(1, plain);
            // The listener that takes data receives the exact object that was passed in.
            Assert.Same(click, Assert.Single(got));

            // Only the first click entry goes.
            UIHelper.RemoveListeners(image, EventTriggerType.PointerClick);
            // One click entry and the down entry remain, so each listener had its own entry.
            Assert.Equal(new[] { EventTriggerType.PointerClick, EventTriggerType.PointerDown }, trigger.triggers.Select(e => e.eventID));
            Click();
            // Only the data listener still runs: plain stays 1 and got grows to 2.
            Assert.Equal((1, 2), (plain, got.Count));
            // Removing listeners from an object without a trigger does not throw.
            UIHelper.RemoveListeners(new GameObject("Bare").AddComponent<Image>(), EventTriggerType.PointerUp);

            var rect = (RectTransform)go.transform;
            rect.position = new Vector3(100f, 100f, 0f);
            // A 50 by 50 rect around (100, 100) spans 75 to 125, so x 110 is inside and x 130 is
            // outside.
            rect.sizeDelta = new Vector2(50f, 50f);
            go.layer = LayerMask.NameToLayer("UI");
            // Without an EventSystem no hit is reported, even inside the rect.
            Assert.False(UIHelper.HasHitUI(new Vector2(110f, 90f)));
            new GameObject("EventSystem").AddComponent<EventSystem>();
            Assert.True(UIHelper.HasHitUI(new Vector2(110f, 90f)));
            Assert.False(UIHelper.HasHitUI(new Vector2(130f, 90f)));
            go.layer = 0;
            // Off the UI layer the same point no longer counts.
            Assert.False(UIHelper.HasHitUI(new Vector2(110f, 90f)));
        }

        [Fact]
        public void UtilitiesFormatConvertLoadAndLog()
        {
            Assert.Equal("a\nb", StringUtils.ConvertEOL("a#EOL#b"));
            Assert.Equal("", StringUtils.ConvertEOL(null));
            // The default separator is a space.
            Assert.Equal("1 234 567", StringUtils.AddIntSeperators(1234567));
            Assert.Equal("-1,234", StringUtils.AddIntSeperators(-1234, ","));
            // Two decimals give 10^2 = 100.
            Assert.Equal(100, NumberUtils.GetPrecisionTenfold(2.25f));
            // A whole number still reports a precision of 1.
            Assert.Equal(1, NumberUtils.GetPrecision(3f));

            var vector = new VectorUtils.SerializableVector3(1.26f, -2f, 0.25f);
            Assert.Equal("[1.26,-2,0.25]", vector.ToString());
            // With one decimal, 1.26 becomes 1.3 and 0.25 becomes 0.2.
            Assert.Equal("[1.3,-2,0.2]", vector.ToString(1));
            // Spaces inside the brackets are accepted when parsing.
            Vector3 parsed = (VectorUtils.SerializableVector3)"[ 1.26, -2, 0.25 ]";
            Assert.Equal(new Vector3(1.26f, -2f, 0.25f), parsed);
            vector.Round(1);
            // Round changes the vector itself.
            Assert.Equal(1.3f, vector.x);
            // A comma decimal mark in the current culture changes neither the precision nor the
            // vector's text and its parsing.
            var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            CultureInfo.CurrentCulture = comma;
            Assert.Equal(2, NumberUtils.GetPrecision(2.25f));
            Assert.Equal(new Vector3(1.3f, -2f, 0.2f), (Vector3)(VectorUtils.SerializableVector3)vector.ToString());
            // The invariant culture is restored for the remaining checks.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

            // 1920 px over an orthographic height of 2 x 5 units; the plane z = 5 lies ahead.
            var cam = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            // The camera sits 10 units in front of the origin, looking along +z.
            cam.transform.position = new Vector3(0f, 0f, -10f);
            // 1920 px / 10 units = 192 px per world unit.
            Assert.Equal(192f, CameraUtils.GetScreenHeightOfOneWorldMeter(Vector3.zero));
            // The screen centre is (540, 960), so 192 px to the right is 1 unit to the right, on
            // the plane z = 5.
            Assert.Equal(new Vector3(1f, 0f, 5f), CameraUtils.ScreenToWorldPosition(new Vector2(540f + 192f, 960f), 5f));
            // The plane z = -20 lies behind the camera, so the result is the zero vector.
            Assert.Equal(Vector3.zero, CameraUtils.ScreenToWorldPosition(new Vector2(540f + 192f, 960f), -20f));

            var texts = new TextReference { path = "Localisation/en-US/UI" };
            Assert.Contains("\"New Game\"", texts.GetValue().text);
            // A path with no resource gives a null value.
            Assert.Null(new TextReference { path = "Localisation/none" }.Value);
            var loaded = new List<TextAsset>();
            texts.GetValueAsync(loaded.Add);
            // The async load does not call back at once; it delivers after one frame.
            Assert.Empty(loaded);
            Engine.Step();
            Assert.Same(texts.Value, Assert.Single(loaded));
            new TextReference().GetValueAsync(loaded.Add);
            // A reference with no path calls back with null straight away, with no frame run.
            Assert.Null(loaded[1]);

            var logged = new List<object>();
            // The delegate receives the level and the arguments; the test keeps the first
            // argument.
            GameLogger.SetLogger((level, args) => logged.Add(args[0]));
            GameLogger.Instance.LogWarning("low");
            GameLogger.Instance.Log(7);
            Assert.Equal(new object[] { "low", 7 }, logged);
            GameLogger.SetLogger((IDLog)null);
            // Setting a null logger falls back to DevNullLogger.
            Assert.IsType<DevNullLogger>(GameLogger.Instance);
        }
    }
}
