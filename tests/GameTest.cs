using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Obvaria.BlipBlop.Data;
using Obvaria.BlipBlop.Managers;
using SollaVik;
using SollaVik.Localisation;
using UnityEngine;
using Xunit;

// The game keeps static state (messages, the save, the localisation), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Base of every test: a fresh engine, message hub, platform and PlayerPrefs file per test, and
    /// the player's own taps and screen to drive the Main scene.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        private readonly string _prefsFile = Path.Combine(Path.GetTempPath(), "blops-test-" + Guid.NewGuid().ToString("N") + ".json");

        protected GameTest()
        {
            Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", _prefsFile);
            // Numbers are formatted with the current culture; the expected texts use ".".
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Engine.Reset();
            ResetStatics(typeof(Messenger));
            ResetStatics(typeof(GameCenter));
            Social.ResetLocal();
            UnityEngine.Random.InitState(1);
            LocalisationManager.Initialise();
            if (LocalisationManager.currentLang != "en-US") LocalisationManager.LoadNewLanguage("en-US");
        }

        public void Dispose()
        {
            Engine.Reset();
            File.Delete(_prefsFile);
        }

        /// <summary>
        /// Gives each static field of the type a fresh value, as a new process would.
        /// </summary>
        private static void ResetStatics(Type type)
        {
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.IsLiteral || f.IsInitOnly) continue;
                bool fresh = f.FieldType.IsValueType || f.FieldType.GetConstructor(Type.EmptyTypes) != null;
                f.SetValue(null, fresh ? Activator.CreateInstance(f.FieldType) : null);
            }
        }

        protected static SaveData Save => SaveManager.saveData;

        /// <summary>Starts the player: scene "Main" and its first two seconds.</summary>
        protected static void StartGame() => Program.Start();

        /// <summary>Starts the player and taps New Game, then waits until the blip panel shows.</summary>
        protected static void StartNewGame()
        {
            StartGame();
            Tap("NewGame");
            Wait(2f);
        }

        protected static void Wait(float seconds) => Program.Run(seconds);

        /// <summary>Taps the named button as the player does and runs one frame.</summary>
        protected static void Tap(string name)
        {
            Assert.Null(Program.Click(name));
            Engine.Step();
        }

        /// <summary>The panel name the player prints, without its "== ".</summary>
        protected static string Panel => Program.Screen()[0].Substring(3);

        /// <summary>The text shown under the name, or null when it is not on screen.</summary>
        protected static string Shown(string name)
        {
            string line = Program.Screen().Skip(1).FirstOrDefault(l => l.StartsWith(name + ": "));
            return line?.Substring(name.Length + 2);
        }

        /// <summary>Writes a save into PlayerPrefs before the game starts, as an earlier run would.</summary>
        protected static void WriteSave(Action<SaveData> edit)
        {
            SaveManager.Load(false);
            edit(SaveManager.saveData);
            SaveManager.Save();
        }
    }
}
