/*
 * Drives the session: it loads saved data on wake, shows the first panel, auto-saves and raises
 * the player's level as blops come in. Awake loads SaveManager data before anything reads it and
 * registers message listeners. Start hooks a language change to reload the scene, and
 * DelayedInitialise waits two frames before firing the loaded data and showing NewGamePanel or
 * BlipPanel. Each NNumTotalBlopsChanged message runs UpdateLevel, which compares the total against
 * the next level's requirement, stores the new rank and plays sounds, effects and the level panel
 * for chosen levels. Saving happens on a timer when blop counts change and whenever the app is
 * paused.
 */
using System.Collections;
using ScottGarland;
using Obvaria.BlipBlop.Data;
using Obvaria.BlipBlop.Data.ScriptableObjects;
using Obvaria.BlipBlop.UI;
using Obvaria.BlipBlop.UI.Panels;
using SollaVik;
using SollaVik.Audio;
using static SollaVik.Audio.AudioMessages;
using SollaVik.Localisation;
using static SollaVik.Localisation.LocalisationMessages;
using SollaVik.UI;
using static SollaVik.UI.UIMessages;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Obvaria.BlipBlop.Managers
{
    /// <summary>
    /// Message type carrying level data for a prestige change.
    /// </summary>
    public class CPrestigeChanged : iMessage
    {
        public LevelSettings.LevelGameData levelData;
    }

    public class GameManager : MonoBehaviour
    {
        #region FIELDS

        [SerializeField, InfoBox("How often (in seconds) should the game save to player prefs.")]
        private int _autoSaveInterval = 60; //In seconds

        [SerializeField]
        private LevelSettings _levelSettings;

        [SerializeField] private PrestigeSettings _prestigeSettings;

        [SerializeField]
        private GameObject _levelUpFX;

        [SerializeField]
        private GameObject _prestigeLevelUpOneShotFX;

        [SerializeField]
        private GameObject _prestigeLevelUpLoopFX;
        
        [SerializeField]
        private GameObject _levelUpUITarget;
        
        [SerializeField]
        BlipParticleManager particleManager;
        
        /// <summary>
        /// Built once in Awake, so changing _autoSaveInterval afterwards has no effect this
        /// session.
        /// </summary>
        private WaitForSeconds _waitSave;
        private WaitForSeconds _waitHighscore;

        /// <summary>
        /// Counts at the last save, which SaveDataRoutine compares against to skip saves when
        /// nothing changed.
        /// </summary>
        private BigInteger _prevNumLifetimeBlops;
        private BigInteger _prevNumBlops;
        
        private LevelSettings.LevelGameData levelData;

        [SerializeField, InfoBox("Debug: delete PlayerData")]
        private bool _deletePlayerData;

        private LevelReachedPanel _lrp;

        #endregion

        #region PROPERTIES
        
        /// <summary>
        /// Looked up from UIController on first use and then cached.
        /// </summary>
        private LevelReachedPanel _levelReachedPanel
        {
            get
            {
                if (_lrp == null)
                {
                    _lrp = UIController.instance.GetPanel<LevelReachedPanel>();
                }

                return _lrp;
            }
        }

        #endregion

        #region UNITY FUNCTIONS

        private void Awake()
        {
            Application.targetFrameRate = 60;

            _waitSave = new WaitForSeconds(_autoSaveInterval);

            _levelSettings.Initialise();

            // Loaded with the values update turned off; the loaded data is fired later in
            // DelayedInitialise.
            SaveManager.Load(false);

            _prevNumLifetimeBlops = SaveManager.saveData.numLifetimeBlops;
            _prevNumBlops = SaveManager.saveData.numBlops;

            // Auto-save starts only when the saved data shows a new game was started, and nothing
            // in this class starts it later in the same session.
            if (SaveManager.saveData.hasPressedNewGame)
            {
                StartCoroutine(SaveDataRoutine());
            }

            Messenger.AddListener<NNumTotalBlopsChanged>(OnNumTotalBlopsChanged);
            //If first run, check for prestige value and make sure listeners are
            //only added during first play 10m
            if (SaveManager.saveData.prestigeRank > 0 || SaveManager.saveData.levelRank > 1)
            {
                //Nothing, level has been reset and progression too.
            }
            else
            {
                //This is after level 1 only.
                Messenger.AddListener<NNumLifetimeBlopsChanged>(OnNumLifeTimeBlopsChanged);
            }


            Messenger.AddListener<NHidePanelComplete>(OnHidePanelComplete);
        }

        private void Start()
        {
            // On a language change, every listener is cleared and the Main scene is reloaded, so
            // this object and its listeners are set up again.
            Messenger.AddListener<NLocalisationChange>((msg) =>
            {
                Messenger.ResetAllListeners();
                SceneManager.LoadScene("Main");
            });

            StartCoroutine(DelayedInitialise());
        }

        IEnumerator DelayedInitialise()
        {
            // Runs after two end-of-frame waits, so objects set up in the scene's first frame have
            // run their Start before the loaded data is fired.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            SaveManager.saveData.LoadedDataTriggered();
            
            particleManager.gameObject.SetActive(true);
            if (!SaveManager.saveData.hasPressedNewGame)
            {
                UIController.instance.Show<NewGamePanel>();
            }
            else
            {
                UIController.instance.Show<BlipPanel>();
            }
        }

        #endregion

        #region LOGIC FUNCTIONS

        private IEnumerator SaveDataRoutine()
        {
            while (true)
            {
                // Checks once per interval and saves only if lifetime or current blops changed
                // since the last auto-save.
                yield return _waitSave;

                if (_prevNumLifetimeBlops != SaveManager.saveData.numLifetimeBlops ||
                    _prevNumBlops != SaveManager.saveData.numBlops)
                {
                    _prevNumLifetimeBlops = SaveManager.saveData.numLifetimeBlops;
                    _prevNumBlops = SaveManager.saveData.numBlops;
                    Debug.Log("AUTO SAVE");
                    SaveManager.Save();
                }
            }
        }

        public void DeletePlayerData()
        {
            Debug.Log("Deleted player data");
            SaveManager.DeleteSaveData();
            // Fresh data in memory too, so a later save does not write the deleted data back.
            SaveManager.Load(false);
        }
        
        /// <summary>
        /// Shared message objects reused for every dispatch; path is set just before each one.
        /// </summary>
        private static AudioMessages.CPlayAudio _UIAudioMsg = new AudioMessages.CPlayAudio()
        {
            channel = MixerChannels.UI
        };
        private static AudioMessages.CPlayAudio _ambAudioMsg = new AudioMessages.CPlayAudio()
        {
            channel = MixerChannels.Ambience
        };
        private static AudioMessages.CStopAudio _audioStop = new AudioMessages.CStopAudio();

        /// <summary>
        /// Reads the next level from LevelSettings and stops on a missing level, on a requirement
        /// at or below zero, or on a total below the requirement. On a promotion, total blops go
        /// back to 0 and levelRank takes the new level. Example: with next level 2 and requirement
        /// 50, a total of 60 sets levelRank 2, plays the GreatJob sound and shows the level panel.
        /// </summary>
        public void UpdateLevel()
        {            
            while (true)
            {
                LevelSettings.LevelGameData newLevelData = _levelSettings.GetNextLevelData();
                if (newLevelData == null)
                {
                    return;
                }

                if (newLevelData.levelRequirement <= 0)
                {
                    return;
                }

                if (newLevelData.levelRequirement == null)
                {
                    return;
                }
                
                if (SaveManager.saveData.numTotalBlops >= newLevelData.levelRequirement)
                {
                    SaveManager.saveData.numTotalBlops = 0;

                    SaveManager.saveData.levelRank = newLevelData.level;            
                    
                    // The first promotion in a session only sets gotInitialLevel, without the
                    // level-up sound or effect, and levels 2 and below never get them.
                    if(gotInitialLevel && newLevelData.level >2) 
                    {
                        _UIAudioMsg.path = "SFX/Levelup";
                        Messenger.Dispatch(_UIAudioMsg);
                        // Switching the object off and then on restarts the effect even if it was
                        // still active.
                        _levelUpFX.SetActive(false);
                        _levelUpFX.SetActive(true);
                    }

                    // Level 100 also starts the looping prestige ambience and both prestige
                    // effects.
                    if (newLevelData.level == 100)
                    {
                        _UIAudioMsg.path = "SFX/PrestigeUnlock";
                        Messenger.Dispatch(_UIAudioMsg);
                        _ambAudioMsg.path = "SFX/PrestigeStarAmbience";
                        _ambAudioMsg.isLooping = true;
                        Messenger.Dispatch(_ambAudioMsg);
                        _prestigeLevelUpOneShotFX.SetActive(false);
                        _prestigeLevelUpLoopFX.SetActive(false);
                        _prestigeLevelUpOneShotFX.SetActive(true);
                        _prestigeLevelUpLoopFX.SetActive(true);
                    }
                    
                    if (newLevelData.level == 2 || newLevelData.level==100)
                    {
			            if(newLevelData.level ==2) 
                        {
                            _UIAudioMsg.path = "SFX/GreatJob";
                            Messenger.Dispatch(_UIAudioMsg);
                        }
                        _levelReachedPanel.Show();
                    }
                   
                    
                    gotInitialLevel = true;
                }
                else
                {
                    return;
                }
            }
        }

        #endregion

        /// <summary>
        /// Saves each time the app is paused, in addition to the timer.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                SaveManager.Save();
            }
        }

        /// <summary>
        /// False until the first promotion of this session; UpdateLevel reads it to hold back the
        /// level-up sound and effect.
        /// </summary>
        private bool gotInitialLevel = false;
        

        #region EVENT FUNCTIONS

        private void OnNumTotalBlopsChanged(NNumTotalBlopsChanged msg)
        {
            UpdateLevel();
        }

        /// <summary>
        /// One-shot listener that removes itself on the first lifetime change; Awake adds it only
        /// when there is no prestige and the level is 1 or below.
        /// </summary>
        private void OnNumLifeTimeBlopsChanged(NNumLifetimeBlopsChanged msg)
        {
            Messenger.RemoveListener<NNumLifetimeBlopsChanged>(OnNumLifeTimeBlopsChanged);
        }

        private void OnHidePanelComplete(NHidePanelComplete msg)
        {
        }

        #endregion
    }
}
