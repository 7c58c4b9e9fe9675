/*
 * Drives a Unity widget that shows the player's level and prestige rank and opens or closes the
 * prestige info panel. After Awake it reacts to Messenger notifications for level changes,
 * prestige-rank changes and hidden panels. Those handlers refresh the texts, the prestige icon and
 * which of the locked, unlocked or upgrade objects is shown. PrestigeRankUp wipes level,
 * multiplier, auto-blip and storage-vault progress in the save data and saves it. It then
 * refreshes the dependent systems and restarts effects and sounds. Clicks on the activate panel
 * alternate Open and Close, tracked by _isOpen, and two empty shop message types are declared
 * alongside.
 */
using Obvaria.BlipBlop.Data;
using Obvaria.BlipBlop.Data.ScriptableObjects;
using Obvaria.BlipBlop.Managers;
using Obvaria.BlipBlop.UI.Buttons;
using Obvaria.BlipBlop.UI.Controls;
using Obvaria.BlipBlop.UI.Panels.LevelPrestigeInfo;

using SollaVik;

using SollaVik.Audio;
using static SollaVik.Audio.AudioMessages;
using SollaVik.Localisation;
using SollaVik.UI.Buttons;
using static SollaVik.UI.UIMessages;

using Sirenix.OdinInspector;

using System.Collections.Generic;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace Obvaria.BlipBlop.UI.Panels.Blip
{
    public class PrestigeLevel : MonoBehaviour
    {

        /// <summary>
        /// Its sprite is replaced with the current prestige icon on every prestige-rank message.
        /// </summary>
        [SerializeField]
        private Image _icon = null;

        /// <summary>
        /// This is the textfield that is showing the rank and level
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI _textfield = null;

        /// <summary>
        /// This is the textfield that is showing the progression. i.e. 8/10
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI _txtLevelProgression = null;

        /// <summary>
        /// This is the textfield that is showing the counter. i.e. Level ##
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI _txtLevelCounter = null;

        /// <summary>
        /// Visible below max level and hidden while the prestige upgrade is offered;
        /// EnablePrestigeButton sets it together with the three prestige objects below.
        /// </summary>
        [SerializeField]
        private GameObject _levelIndicatorObj;

        /// <summary>
        /// After EnablePrestigeButton exactly one of locked, unlocked and upgrade is active.
        /// </summary>
        [SerializeField]
        private GameObject _prestigeLocked;

        [SerializeField]
        private GameObject _prestigeUnlocked;

        [SerializeField]
        private GameObject _prestigeUpgrade;

        /// <summary>
        /// Restarted by switching it off and on again, both in PrestigeRankUp and on later
        /// prestige-rank changes.
        /// </summary>
        [SerializeField]
        private GameObject _prestigeLevelUpButtonFX;

        [SerializeField]
        private GameObject _prestigeLevelUpOneShotFX;

        [SerializeField]
        private GameObject _prestigeLevelUpLoopFX;

        [SerializeField]
        private Animator _prestigeLevelUpAnimator;

        [SerializeField]
        private StorageVaultButton _storageVaultButton;

        [SerializeField]
        private AutoBlipper _autoBlipper;

        [SerializeField]
        private LevelSettings _levelSettings;

        [SerializeField]
        private PrestigeSettings _prestigeSettings;

        [SerializeField]
        private LevelPrestigeInfoPanel _levelPrestigeInfoPanel;

        [SerializeField]
        private ActivatePrestigeLevelPanel _activatePrestigeLevelPanel;

        [SerializeField]
        private LevelIndicator _levelIndicator;

        [SerializeField]
        private BonusTextController _bonusTextController;

        [SerializeField]
        private Shop _shop = null;

        /// <summary>
        /// Key paths handed to LocalisationManager.GetTextDataFromUI to fetch prefix texts.
        /// </summary>
        private static List<string> _localisationLevelRankPrefix = new List<string>() { "panels", "blip", "levelRankPrefix" };
        private static List<string> _localisationLevelIndicatorPrefix = new List<string>() { "panels", "levelPrestigeInfo", "levelIndicatorPrefix" };
        /// <summary>
        /// Token in the level indicator text that is replaced with saveData.levelRank.
        /// </summary>
        private static string _localisationRankReplacer = "#RANK#";

        /// <summary>
        /// Filled by OnLevelChanged; EnablePrestigeButton reads it, so a level-changed message must
        /// arrive before PrestigeRankUp or a panel click.
        /// </summary>
        private LevelSettings.LevelGameData _currentLevelData;
        private LevelSettings.LevelGameData _nextLevelData;

        /// <summary>
        /// True only while the current level is at or above maxLevel, as set by
        /// EnablePrestigeButton.
        /// </summary>
        public bool prestigeButtonActive;

        /// <summary>
        /// Passed to the activate panel's Open and Close calls as their delays.
        /// </summary>
        private float _openLevelPrestigeTimelineDelay = -.6333333f;
        private float _closeLevelPrestigeTimelineDelay = .41666666f;

        /// <summary>
        /// Awake resets it to false; it flips on each panel click and is cleared when the info
        /// panel finishes hiding.
        /// </summary>
        private bool _isOpen = true;

        private static NLevelChanged _levelChanged = new NLevelChanged();
        private static NPrestigeRankChanged _prestigeRankChanged = new NPrestigeRankChanged();
        /// <summary>
        /// Shared message instances whose path is overwritten before each Dispatch, so each
        /// dispatch sends the path assigned just before it.
        /// </summary>
        private static CStopAudio _audioStop = new CStopAudio();
        private static CPlayAudio _SFXAudioMsg = new CPlayAudio() { channel = MixerChannels.SFX };
        /// <summary>
        /// Stays false until the first prestige-rank message is handled, so the starting rank does
        /// not play the button effect.
        /// </summary>
        private bool gotInitialPrestigeRank;

        private void Awake()
        {
            // Subscriptions are made in Awake so messages sent during startup reach this widget.
            Messenger.AddListener<NHidePanelComplete>(OnHidePanelComplete);
            Messenger.AddListener<NLevelChanged>(OnLevelChanged);
            Messenger.AddListener<NPrestigeRankChanged>(OnPrestigeChanged);
            _activatePrestigeLevelPanel.SetEnabled(false);
            _activatePrestigeLevelPanel.OnClickDirect += OnClickPrestigePanel;
            _isOpen = false;
        }

        /// <summary>
        /// The save fields are reset before UpdateLevelData, the shop and the level indicator run,
        /// so those calls read the reset values. For example prestigeRank 2 becomes 3, levelRank
        /// returns to startLevel and multiplier returns to 1.
        /// </summary>
        public void PrestigeRankUp()
        {
            SaveManager.saveData.numBlops = 0;
            SaveManager.saveData.levelRank = _levelSettings.startLevel;
            SaveManager.saveData.prestigeRank++;
            SaveManager.saveData.multiplier = 1;
            SaveManager.saveData.multiplierIsFirstBought = false;
            SaveManager.saveData.multiplierIndex = 1;
            SaveManager.saveData.autoBlipClicksPerSecondIsFirstBought = false;
            SaveManager.saveData.autoBlipClicksPerSecond = 0;
            SaveManager.saveData.autoBlipClicksPerSecondIndex = 0;
            SaveManager.saveData.storageVaultNumBlops = 0;
            SaveManager.saveData.storageVaultSizeIndex = 1;
            SaveManager.saveData.storageVaultSizeIsFirstBought = false;
            SaveManager.saveData.storageVaultSize = 0;
            SaveManager.Save();
            _levelSettings.UpdateLevelData();
            _storageVaultButton.Hide();
            _autoBlipper.Hide();
            _bonusTextController.bonusTimerActive = true;
            _bonusTextController.bonusDurationCounter = 0;
            _bonusTextController.prestigeBonusText.enabled = true;
            _bonusTextController.levelUpBonusText.enabled = true;
            _bonusTextController.SetData();
            _shop.SetupAutoBlipSpeedShopItem();
            _shop.SetupStorageVaultShopItem();
            _shop.SetupMultiplierShopItem();
            _levelIndicator.UpdateData();
            // Off then on so the effect plays again from its start.
            _prestigeLevelUpButtonFX.SetActive(false);
            _prestigeLevelUpButtonFX.SetActive(true);
            // Uses _currentLevelData as last stored by OnLevelChanged.
            EnablePrestigeButton();

            // Stopping the prestige sound before dispatching it restarts it, and the star ambience
            // is then stopped as well.
            _audioStop.path = "SFX/Prestige";
            Messenger.Dispatch(_audioStop);
            _SFXAudioMsg.path = "SFX/Prestige";
            Messenger.Dispatch(_SFXAudioMsg);
            _audioStop.path = "SFX/PrestigeStarAmbience";
            Messenger.Dispatch(_audioStop);
            _prestigeLevelUpOneShotFX.SetActive(false);
            _prestigeLevelUpLoopFX.SetActive(false);
            _prestigeLevelUpAnimator.GetBool("prestigeUnlocked");
            // Clears the animator's prestigeUnlocked parameter so the rank-up state is left.
            _prestigeLevelUpAnimator.SetBool("prestigeUnlocked", false);

            // Rebuilds the rank text from the upper-cased prefix and the saved levelRank, which is
            // the start level after the reset.
            string levelRankPrefix = LocalisationManager.GetTextDataFromUI(_localisationLevelRankPrefix).ToUpper();
            _textfield.text = LocalisationManager.FixLocalizationFormatting(levelRankPrefix + SaveManager.saveData.levelRank);
        }


        [Button]
        private void Close()
        {
            // Hides the info panel through UIController, then runs the activate panel's closing
            // with its delay.
            UIController.instance.Hide<LevelPrestigeInfoPanel>();
            _activatePrestigeLevelPanel.Close(_closeLevelPrestigeTimelineDelay);
        }

        [Button]
        private void Open()
        {
            // Both frenzy transition sounds are stopped before the info panel is shown.
            _audioStop.path = "SFX/BlipFrenzy/BlipFrenzyTransition_02";
            Messenger.Dispatch(_audioStop);
            _audioStop.path = "SFX/BlipFrenzy/BlipFrenzyTransition_01";
            Messenger.Dispatch(_audioStop);
            UIController.instance.Show<LevelPrestigeInfoPanel>();
            // The activate panel is enabled before Open because Awake leaves it disabled.
            _activatePrestigeLevelPanel.SetEnabled(true);
            _activatePrestigeLevelPanel.Open(_openLevelPrestigeTimelineDelay);
        }

        private void EnablePrestigeButton()
        {
            // Example with maxLevel 10: level 10 shows the upgrade; level 7 with prestigeRank 0
            // shows locked, and with prestigeRank 1 shows unlocked.
            if (_currentLevelData.level >= _levelSettings.maxLevel)
            {
                prestigeButtonActive = true;
                _prestigeUpgrade.SetActive(true);
                _levelIndicatorObj.SetActive(false);
                _prestigeUnlocked.SetActive(false);
                _prestigeLocked.SetActive(false);
            }
            else
            {
                prestigeButtonActive = false;
                _prestigeUpgrade.SetActive(false);
                _levelIndicatorObj.SetActive(true);
                if (SaveManager.saveData.prestigeRank >= 1)
                {
                    _prestigeUnlocked.SetActive(true);
                    _prestigeLocked.SetActive(false);
                }
                else
                {
                    _prestigeLocked.SetActive(true);
                    _prestigeUnlocked.SetActive(false);
                }
            }
        }

        private void OnHidePanelComplete(NHidePanelComplete msg)
        {
            // Reactivates the widget after the level-reached panel hides, undoing a deactivation
            // made by OnLevelChanged.
            if (msg.panel is LevelReachedPanel)
            {
                gameObject.SetActive(true);
            }
            // Closing the info panel with its own close button leaves the widget closed too.
            else if (msg.panel is LevelPrestigeInfoPanel)
            {
                _isOpen = false;
            }
        }

        private void OnLevelChanged(NLevelChanged msg)
        {
            // Both level records are fetched again on every level change.
            _nextLevelData = _levelSettings.GetNextLevelData();
            _currentLevelData = _levelSettings.GetCurrentLevelData();
            // Without current level data the widget hides itself and the texts keep their old
            // values.
            if (_currentLevelData == null)
            {
                gameObject.SetActive(false);
                return;
            }
            string levelRankPrefix = LocalisationManager.GetTextDataFromUI(_localisationLevelRankPrefix).ToUpper();
            _textfield.text = LocalisationManager.FixLocalizationFormatting(levelRankPrefix + _currentLevelData.level);

            string levelIndicatorPrefix = LocalisationManager.GetTextDataFromUI(_localisationLevelIndicatorPrefix).ToString();
            // The counter uses the saved levelRank for #RANK#, while the rank text above uses
            // _currentLevelData.level.
            _txtLevelCounter.text = LocalisationManager.FixLocalizationFormatting(levelIndicatorPrefix.Replace(_localisationRankReplacer, SaveManager.saveData.levelRank.ToString()));
        }

        private void OnPrestigeChanged(NPrestigeRankChanged msg)
        {
            // The icon is refreshed on every message, including the first one.
            _icon.sprite = _prestigeSettings.GetCurrentPrestigeIcon();
            // The effect restarts only for messages after the first and only when prestigeRank is
            // at least 1; otherwise it is switched off.
            if (gotInitialPrestigeRank && SaveManager.saveData.prestigeRank >= 1)
            {
                _prestigeLevelUpButtonFX.SetActive(false);
                _prestigeLevelUpButtonFX.SetActive(true);
            }
            else
            {
                _prestigeLevelUpButtonFX.SetActive(false);
            }
            _levelPrestigeInfoPanel.SetData();

            gotInitialPrestigeRank = true;
        }

        private void OnClickPrestigePanel(TimelineBasicButton btn)
        {
            // Refreshes the prestige objects before toggling, so they match the current level when
            // the panel opens or closes.
            EnablePrestigeButton();
            if (_isOpen)
            {
                Close();
            }
            else
            {
                Open();
            }
            // Flipped after Open or Close runs, so the branch above follows the state from before
            // the click.
            _isOpen = !_isOpen;
        }
    }

    /// <summary>
    /// Marker messages without fields; only their type is sent.
    /// </summary>
    public class NShopOpening : iMessage
    {

    }

    public class NShopClosing : iMessage
    {

    }
}
