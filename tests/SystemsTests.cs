using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Obvaria;
using Obvaria.BlipBlop.BlipParticles;
using Obvaria.BlipBlop.Controllers;
using Obvaria.BlipBlop.Managers;
using Obvaria.BlipBlop.UI;
using Obvaria.BlipBlop.UI.Panels;
using SollaVik;
using SollaVik.Localisation;
using SollaVik.UI;
using SollaVik.UI.Panels;
using SollaVik.Utils.CameraShake;
using UnityEngine;
using UnityEngine.Playables;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// Helpers for the tests of the game's systems: the Main scene's UI controller, objects by name,
    /// a field set as the inspector would, touches and the platform's achievements and scores.
    /// </summary>
    public abstract class SystemsTest : GameTest
    {
        protected static UIController UI => UIController.instance;

        protected static string History() => string.Join(",", UI.CopyPanelHistory().Select(p => p.name));

        protected static T Named<T>(string name) where T : Component =>
            Object.FindObjectsOfType<T>(true).Single(c => c.name == name);

        protected static void SetField(object target, string field, object value)
        {
            for (Type t = target.GetType(); ; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(target, value); return; }
            }
        }

        /// <summary>One touch for the next frame, then that frame.</summary>
        protected static void Finger(int id, TouchPhase phase, float x, float y)
        {
            Input.SetTouches(new Touch { fingerId = id, phase = phase, position = new Vector2(x, y) });
            Engine.Step();
        }

        protected static Dictionary<string, double> Achievements()
        {
            var got = new Dictionary<string, double>();
            Social.LoadAchievements(a => { foreach (var x in a) got[x.id] = x.percentCompleted; });
            return got;
        }

        protected static long[] Scores(string board)
        {
            long[] got = null;
            Social.LoadScores(board, s => got = s.Select(x => x.value).ToArray());
            return got;
        }

        /// <summary>Forgets the loaded texts and data types, as a new process would.</summary>
        protected static void ForgetLocalisation()
        {
            LocalisationManager.hasLoaded = false;
            ((IList)typeof(LocalisationManager).GetField("_textDataTypes", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        }
    }

    public class TextsTests : SystemsTest
    {
        [Fact]
        public void EnglishTextsFillLabelsDefaultComesFromSystemAndChangeReloadsMain()
        {
            // The system's language: "de_AT.UTF-8" gives "de-AT", not listed, whose prefix "de-" maps
            // to "de-DE"; there are no German texts, so nothing loads.
            string lang = Environment.GetEnvironmentVariable("LANG");
            Environment.SetEnvironmentVariable("LANG", "de_AT.UTF-8");
            ForgetLocalisation();
            try { LocalisationManager.Initialise(); }
            finally { Environment.SetEnvironmentVariable("LANG", lang); }
            string picked = LocalisationManager.currentLang;
            bool loaded = LocalisationManager.hasLoaded;
            LocalisationManager.LoadNewLanguage("en-US");
            Assert.Equal("de-DE", picked);
            Assert.False(loaded);

            StartGame();
            Assert.Equal("Ready to blip?", Shown("GameTitle"));
            Assert.Equal("New Game", Shown("NewGame"));

            // An unsupported code falls back to English, and the change reloads the scene at once.
            UIController before = UI;
            LocalisationManager.LoadNewLanguage("xx-XX");
            Assert.Equal("en-US", LocalisationManager.currentLang);
            Assert.True(before == null);
            Wait(2f);
            Assert.Equal("NewGamePanel", Panel);
            Assert.Equal("Ready to blip?", Shown("GameTitle"));
        }
    }

    public class GameCenterTests : SystemsTest
    {
        [Fact]
        public void SignsInAndReportsAchievementsAndScores()
        {
            WriteSave(s => { s.hasPressedNewGame = true; s.numLifetimeBlops = 2500; s.levelRank = 10; s.prestigeRank = 1; });
            StartGame();
            Wait(3f); // blop checks run from 5 s on
            Tap("Blip");
            Wait(1f);

            Dictionary<string, double> got = Achievements();
            Assert.Equal(100, got["level_10"]);
            Assert.Equal(40, got["level_25"], 3); // 10 / 25
            Assert.Equal(100, got["prestige_1"]);
            Assert.Equal(100, got["blop_1k"]);
            Assert.Equal(new long[] { 2 }, Scores("blops")); // 2501 lifetime blops, in thousands
            Assert.Equal(new long[] { 1 }, Scores("prestige"));
        }
    }

    public class TouchInputTests : SystemsTest
    {
        [Fact]
        public void TouchesBecomeMessagesWithSortedUIHitsUntilInputIsStopped()
        {
            StartGame();
            foreach (string name in new[] { "Back", "Front" }) // the later one is on top
            {
                GameObject go = new GameObject(name, typeof(RectTransform)) { layer = 5 };
                go.AddComponent<UnityEngine.UI.Image>();
                go.transform.position = new Vector3(300f, 200f, 0f);
                ((RectTransform)go.transform).sizeDelta = new Vector2(100f, 100f);
            }

            var log = new List<string>();
            void Note(string kind, NInputTouch m) => log.Add(kind + " " + m.touchID + " " + string.Join(",", m.sortedHitTargets.Select(t => t.name)) + " " + m.hasHitUI);
            Messenger.AddListener<NInputTouchDown>(m => Note("down", m));
            Messenger.AddListener<NInputTouchMove>(m => Note("move", m));
            Messenger.AddListener<NInputTouchUp>(m => Note("up", m));

            Finger(3, TouchPhase.Began, 300f, 200f);
            Finger(3, TouchPhase.Moved, 320f, 200f);
            Finger(3, TouchPhase.Ended, 320f, 200f);
            Finger(3, TouchPhase.Moved, 330f, 200f); // after its up: dropped
            Messenger.Dispatch(new CInputToggleAcceptingInput { isAcceptingInput = false });
            Finger(4, TouchPhase.Began, 0f, 500f);
            Messenger.Dispatch(new CInputToggleAcceptingInput { isAcceptingInput = true });
            Finger(5, TouchPhase.Began, 0f, 500f);
            // Each finger's up carries the hits of its own press down, not of the latest one.
            Finger(6, TouchPhase.Began, 300f, 200f);
            Finger(5, TouchPhase.Ended, 0f, 500f);

            Assert.Equal(new[] { "down 3 Front,Back True", "move 3 Front,Back False", "up 3 Front,Back False", "down 5  False", "down 6 Front,Back True", "up 5  False" }, log);
        }
    }

    public partial class MessengerTests : SystemsTest
    {
        public class Ping : iMessage { public int value; }
        public class Pong : Ping { }

        [Fact]
        public void MutatorsLastRegisteredFirstThenSceneThenPersistentListeners()
        {
            var log = new List<string>();
            Messenger.AddPersistentListener<Ping>(m => log.Add("persistent " + m.value));
            Messenger.AddListener<Ping>(m => log.Add("scene " + m.value));
            Messenger.AddMutator<Ping>(m => m.value *= 10);
            Messenger.AddMutator<Ping>(m => m.value += 1);
            Messenger.Dispatch(new Ping { value = 2 }); // (2 + 1) * 10: the mutator added last runs first
            Messenger.Dispatch(new Pong { value = 5 }); // keyed by the exact type: no one hears it
            Assert.Equal(new[] { "scene 30", "persistent 30" }, log);
        }
    }

    public partial class PanelTests : SystemsTest
    {
        [Fact]
        public void ControllerShowsHidesGoesBackAndKeepsHistory()
        {
            StartNewGame();
            Assert.Equal("NewGamePanel,BlipPanel", History());
            UI.ToggleEnabledOnCurrentPanel(false);
            Assert.Equal("'Blip' is not interactable now", Program.Click("Blip"));
            UI.ToggleEnabledOnCurrentPanel(true);
            Tap("Blip");

            // Shown over the game, then back: the game is shown again and the panel above it hides.
            UI.Show<LevelPrestigeInfoPanel>();
            Assert.Equal("LevelPrestigeInfoPanel", Panel);
            List<BasePanel> copy = UI.CopyPanelHistory();
            UI.GoBack();
            Wait(1.1f);
            Assert.Equal("BlipPanel", Panel);
            Assert.Null(Shown("InfoTitle"));
            Assert.Equal("NewGamePanel,BlipPanel", History());
            UI.PastePanelHistory(copy);
            Assert.Equal("NewGamePanel,BlipPanel,LevelPrestigeInfoPanel", History());

            // Forced: at once, and every other panel that is not persistent hides at once.
            UI.ShowForced<LevelPrestigeInfoPanel>();
            Assert.Equal("LevelPrestigeInfoPanel", Panel);
            Assert.Null(Shown("Blops"));
            Assert.Equal("Level and prestige", Shown("InfoTitle"));

            // Persistent panels, as the inspector would set them, stay through HideAll.
            SplashPanel splash = UI.GetPanel<SplashPanel>();
            NewGamePanel newGame = UI.GetPanel<NewGamePanel>();
            foreach (BasePanel p in new BasePanel[] { splash, newGame })
            {
                SetField(p, "_isPersistent", true);
                SetField(p, "_isHidingOtherPanels", false);
                p.Show();
            }
            Assert.Equal("LevelPrestigeInfoPanel", Panel);
            UI.HideAll();
            Assert.False(UI.GetPanel<LevelPrestigeInfoPanel>().isShowing);
            Assert.True(splash.isShowing);
            // With no current panel, back shows the earlier entry.
            UI.GoBack();
            Assert.Equal("BlipPanel", Panel);
            UI.HideAllPersistentPanels();
            Assert.False(splash.isShowing || newGame.isShowing);

            // Shown twice, a persistent panel is listed once: after its hide none is left to hide.
            splash.Show();
            splash.Show();
            splash.Hide();
            int hides = 0;
            Messenger.AddListener<UIMessages.NHidePanelStart>(m => hides++);
            UI.HideAllPersistentPanels();
            Assert.Equal(0, hides);
        }
    }

    public class ParticleFlightTests : SystemsTest
    {
        [Fact]
        public void PoolFliesParticlesAndGeneratorsFollowTheirPaths()
        {
            StartNewGame();
            BlipParticle[] pool = Object.FindObjectOfType<BlipParticleManager>().GetComponentsInChildren<BlipParticle>(true);
            Assert.Equal(150, pool.Length);
            bool landed = false;
            Object.FindObjectOfType<BlipPathGenerator>().TriggerParticle(0.2f, () => landed = true);
            BlipParticle flying = Assert.Single(pool, p => p.gameObject.activeSelf);
            Assert.False(flying.meshRenderer.enabled); // hidden while it waits
            Wait(0.5f); // flies from 0.2 s, lands at 0.7 s
            Assert.True(flying.meshRenderer.enabled);
            Assert.False(landed);
            Wait(0.3f);
            Assert.True(landed);
            Assert.False(flying.gameObject.activeSelf); // back in the pool
            Object.FindObjectOfType<BlipPathGenerator>().TriggerParticle();
            Assert.Same(flying, Assert.Single(pool, p => p.gameObject.activeSelf)); // and handed out again

            // Fixed waypoints from a source at x 2 (not the generator) toward x -10: x = 2 + (-12 *
            // percent + rangeX), each x takes the start's sign: 2, -7 + 2 = -5 -> 5, -10 -> 10;
            // y = 1 + 2 * percent.
            RankPathGenerator star = Object.FindObjectOfType<RankPathGenerator>();
            star.transform.position = new Vector3(-4f, 5f, 0f);
            Transform source = new GameObject("StarSource").transform;
            source.position = new Vector3(2f, 1f, 0f);
            SetField(star, "_source", source);
            Named<Transform>("Icon").position = new Vector3(-10f, 3f, 0f);
            SetField(star, "_wayPoints", new List<PathGenerator.WayPointData>
            {
                new PathGenerator.WayPointData(),
                new PathGenerator.WayPointData { pathPercent = 0.5f, rangeX = new Vector2(-1f, -1f) },
                new PathGenerator.WayPointData { pathPercent = 1f }
            });
            bool arrived = false;
            star.Trigger(() => arrived = true);
            Transform icon = Named<Transform>("Star");
            Assert.Equal(new Vector3(2f, 1f, 0f), icon.position);
            Assert.Equal(new List<Vector3> { new Vector3(2f, 1f, 0f), new Vector3(5f, 2f, 0f), new Vector3(10f, 3f, 0f) }, star.GetComponent<DG.Tweening.DOTweenPath>().wps);
            Wait(0.6f);
            Assert.True(arrived);
            Assert.Equal(new Vector3(10f, 3f, 0f), icon.position);

            // The shop upgrade fires its tumbler when its flight starts.
            ShopUpgradePathGenerator upgrade = Named<ShopUpgradePathGenerator>("UpgradePath");
            Animator tumbler = upgrade.GetComponentInChildren<Animator>(true);
            bool done = false;
            upgrade.Trigger(() => done = true);
            Assert.Null(tumbler.LastTrigger);
            Engine.Step();
            Assert.Equal("FireShopTumbler", tumbler.LastTrigger);
            Wait(0.6f);
            Assert.True(done);
        }
    }

    public class CameraShakeTests : SystemsTest
    {
        [Fact]
        public void ShakeMovesTheCameraInXAndZAndSettlesBack()
        {
            StartGame();
            Transform cam = Camera.main.transform;
            Messenger.Dispatch(new CTriggerCameraShake { shakeMagnitude = 1f, shakeDuration = 0.5f });
            Engine.Step();
            Vector3 p = cam.position;
            Assert.NotEqual(new Vector3(0f, 0f, -10f), p);
            Assert.Equal(0f, p.y);
            Assert.InRange(p.x, -0.5f, 0.5f); // at most half the magnitude
            Assert.InRange(p.z, -10.5f, -9.5f);
            Wait(0.6f);
            Assert.Equal(new Vector3(0f, 0f, -10f), cam.position);
        }
    }

    public class WorldUITests : SystemsTest
    {
        [Fact]
        public void PanelShowAndHidePlayTheWorldTimelines()
        {
            StartNewGame();
            WorldUI art = Named<WorldUI>("LevelPrestigeInfoArt");
            PlayableDirector[] timelines = art.GetComponentsInChildren<PlayableDirector>(true);
            PlayableDirector show = timelines.Single(d => d.name == "Show"), hide = timelines.Single(d => d.name == "Hide");
            Assert.False(art.gameObject.activeSelf);
            UI.Show<LevelPrestigeInfoPanel>();
            Assert.True(art.gameObject.activeSelf);
            Assert.Equal(PlayState.Playing, show.state);
            UI.Hide<LevelPrestigeInfoPanel>();
            Assert.Equal(PlayState.Playing, hide.state);
            Wait(0.9f); // the panel's hide takes 1 s; the world element stays until it completes
            Assert.True(art.gameObject.activeSelf);
            Wait(0.2f);
            Assert.False(art.gameObject.activeSelf);
        }
    }

    public class SmallComponentTests : SystemsTest
    {
        [Fact]
        public void TargetFollowsStarsStartRandomlyIconHidesAndPreloaderAndSplashShow()
        {
            StartNewGame();
            // The blops target follows the blops text through the camera's viewport mapping.
            Named<Transform>("Blops").position = new Vector3(0.25f, 0.75f, 5f);
            Engine.Step();
            Vector3 target = Named<Transform>("BlopsTarget").position;
            Assert.Equal(0.25f, target.x, 4);
            Assert.Equal(0.75f, target.y, 4);
            Assert.Equal(5f, target.z, 4);

            Assert.InRange(Named<Animator>("Stars").GetCurrentAnimatorStateInfo(0).normalizedTime, 1e-6f, 1f);
            Assert.False(Named<Transform>("GameCenterIcon").gameObject.activeSelf);

            // The preloader neither renders nor animates while hidden; its Show starts the
            // animation and shows the panel, whose camera renders once the show completes.
            PreloaderPanel preloader = UI.GetPanel<PreloaderPanel>();
            Animator loader = preloader.GetComponentInChildren<Animator>(true);
            Camera camera = preloader.GetComponentInChildren<Camera>(true);
            Assert.False(camera.enabled);
            Assert.False(loader.enabled);
            UI.Show<PreloaderPanel>();
            Assert.True(loader.enabled);
            Assert.Equal("PreloaderPanel", Panel);
            Wait(0.7f);
            Assert.True(camera.enabled);
            UI.Hide<PreloaderPanel>();
            Wait(0.7f);
            Assert.False(loader.enabled || camera.enabled);

            UI.Show<SplashPanel>();
            Assert.Equal("SplashPanel", Panel);
        }
    }
}
