/*
 * Runs a modal panel that shows the lifetime blop total, the prestige rank and the bonus that rank
 * grants, and animates itself in and out with DOTween. Initialise records the star's resting
 * position and puts the animated elements into their collapsed start state. Show fills the texts
 * from save data, settings and localisation through SetData, which first calls
 * CalculateBonusPercentage, and then defers to the base panel; the ShowTween override resets and
 * plays staggered scale, move and fade tweens. Closing is refused until OnShowComplete sets
 * _isShowComplete, HideTween fades everything out on one of two timings picked by the level rank,
 * and OnHideComplete restores the blip button and resets. The static localisation key lists and
 * audio message objects are shared by every instance and are overwritten before each use.
 */
using Obvaria.BlipBlop;
using Obvaria.BlipBlop.BlipParticles;
using Obvaria.BlipBlop.Data;
using Obvaria.BlipBlop.Data.ScriptableObjects;
using Obvaria.BlipBlop.Managers;
using Obvaria.BlipBlop.UI.Buttons;
using Obvaria.BlipBlop.UI.Panels.Blip;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using SollaVik;
using SollaVik.Audio;
using static SollaVik.Audio.AudioMessages;
using SollaVik.UI.Buttons;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SollaVik.Localisation;

namespace Obvaria.BlipBlop.UI.Panels
{
    /// <summary>
    /// Show and hide flow comes from BlipBasePanel; this class overrides its tween and event hooks.
    /// Initialise must run before any show, because ResetAnimation puts the star back at
    /// _orgPosStar, and only Initialise captures that position.
    /// </summary>
    public class LevelPrestigeInfoPanel : BlipBasePanel
    {
        /// <summary>
        /// Full-screen backdrop; ResetAnimation sets its alpha to 0, ShowTween fades it up to
        /// _underlayAlpha, and HideTween fades it back to 0.
        /// </summary>
        [SerializeField] private Image _underlay;
        /// <summary>
        /// Container that scales in from _boxScale; its sizeDelta height also decides where
        /// ResetAnimationLines places the two lines before they slide.
        /// </summary>
        [SerializeField] private RectTransform _box;
        /// <summary>
        /// Only HideTween fades this to 0, and ResetAnimation sets its alpha back to 1 for the next
        /// show.
        /// </summary>
        [SerializeField] private Image _boxBackground;
        /// <summary>
        /// Its sprite comes from the prestige settings in SetData; it scales from _iconStarScale to
        /// 1 on show and either shrinks or fades on hide.
        /// </summary>
        [SerializeField] private Image _iconStar;
        /// <summary>
        /// The top and bottom lines start at half width (_lineTopScale, _lineBtmScale), grow to
        /// full width and slide to y = 0 during ShowTween.
        /// </summary>
        [SerializeField] private Image _lineTop;
        [SerializeField] private Image _lineBtm;
        [SerializeField] private Image _levelCounterFill;
        [SerializeField] private Image _levelCounterBackground;
        [SerializeField] private Image _levelCounterBackgroundFill;
        [SerializeField] private Image _prestigeIcon;
        [SerializeField] private Image _prestigeLockedIcon;
        [SerializeField] private Image _prestigeUpgradeButtonIcon;
        [SerializeField] private ParticleSystem _psBurstLarge;
        [SerializeField] private ParticleSystem _psBurstFinale;
        [SerializeField] private ParticleSystem _psBurstFinaleSecondary;

        [SerializeField] private TextMeshProUGUI _txtBlopsCounter;
        [SerializeField] private TextMeshProUGUI _txtGameCenter;
        [SerializeField] private Image _iconGameCenter;
        [SerializeField] private TextMeshProUGUI _txtBlopsCounterText;
        [SerializeField] private TextMeshProUGUI _levelCounter;
        [SerializeField] private TextMeshProUGUI _levelProgressLabel;
        [SerializeField] private TextMeshProUGUI _txtPrestigeLockedText;
        [SerializeField] private TextMeshProUGUI _txtPrestigeRank;
        [SerializeField] private TextMeshProUGUI _txtPrestigeRankExplained;
        [SerializeField] private TextMeshProUGUI _txtPrestigeUpgradeButton;
        [SerializeField] private TextMeshProUGUI _txtPrestigeUpgradeExplained;

        /// <summary>
        /// The Image on this object is looked up with GetComponent each time it is killed or faded;
        /// none is cached.
        /// </summary>
        [SerializeField] private GameObject _prestigeUpgradeButton;

        [SerializeField] private RankPathGenerator _pathGenerator;
        /// <summary>
        /// Hidden in Show and made active and shown again in OnHideComplete, so it is absent for as
        /// long as this panel is up.
        /// </summary>
        [SerializeField] private BlipButton _blipButton;

        /// <summary>
        /// Provides startLevel and maxLevel, which choose the completed/unlocked levels key, fill
        /// the #MAXLEVEL# and #RANK# tokens and pick the hide timing.
        /// </summary>
        [SerializeField] private LevelSettings _levelSettings;
        /// <summary>
        /// Provides the prestige start level and the bonus start, step and cap percentages for
        /// CalculateBonusPercentage, plus the current star sprite.
        /// </summary>
        [SerializeField] private PrestigeSettings _prestigeSettings;
        /// <summary>
        /// Only prestigeButtonActive is read here, and it toggles the upgrade explanation text.
        /// </summary>
        [SerializeField] private PrestigeLevel _prestigeLevel;
        /// <summary>
        /// Deactivated at the start of every ShowTween; the GameCenter text and icon fields are
        /// faded separately.
        /// </summary>
        [SerializeField] private GameCenterIcon _gameCenter;

        #region Animation
        private const string ANIM = "Animation";
        private const string ANIM_INIT = ANIM + "/Initial Values";
        private const string ANIM_SHOW = ANIM + "/Show";
        private const string ANIM_HIDE = ANIM + "/Hide";
        [SerializeField, FoldoutGroup(ANIM), ReadOnly]
        private string _anim;
        private bool _prestigeEnabled = false;
        /// <summary>
        /// Bonus as a fraction, for example 0.2 for 20%, written by CalculateBonusPercentage and
        /// turned into a whole percent in SetData; it is public, so other code can read or
        /// overwrite it between calls.
        /// </summary>
        public float currentBonusLevel;
        [SerializeField, FoldoutGroup(ANIM_INIT)]
        private float _boxScale = 0f;
        [SerializeField, FoldoutGroup(ANIM_INIT)]
        private float _iconStarScale = 0.9f;
        [SerializeField, FoldoutGroup(ANIM_INIT)]
        private Vector3 _lineTopScale = new Vector3(0.5f, 1f, 1f);
        [SerializeField, FoldoutGroup(ANIM_INIT)]
        private Vector3 _lineBtmScale = new Vector3(0.5f, 1f, 1f);
        #region show
        [SerializeField, FoldoutGroup(ANIM_SHOW), ReadOnly]
        private string _animShow;
        /// <summary>
        /// The target alpha of the backdrop when fully shown, reached after _underlayDuration
        /// seconds with _underlayEase.
        /// </summary>
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/Underlay")] private float _underlayAlpha = 0.9f;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/Underlay")] private float _underlayDuration = 0.5f;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/Underlay")] private Ease _underlayEase = Ease.OutQuad;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/StarBox"), ReadOnly]
        private string _animShowStarBox;
        /// <summary>
        /// The box makes two moves: it scales from 0 to 0.95 over 0.1 s, starting 0.1 s after the
        /// show delay, then its OnComplete starts a 0.2 s OutElastic scale to 1. With the defaults
        /// that gives a 0.1 + 0.1 + 0.2 = 0.4 s entrance.
        /// </summary>
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/StarBox/Part1")] private float _starBoxLinesPart1Delay = 0.1f;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/StarBox/Part1")] private float _starBoxLinesPart1Scale = 0.95f;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/StarBox/Part1")] private float _starBoxLinesPart1Duration = 0.1f;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/StarBox/Part1")] private Ease _starBoxLinesPart1Ease = Ease.OutQuad;
        /// <summary>
        /// Part 2 has no delay field because it starts from Part 1's OnComplete.
        /// </summary>
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/StarBox/Part2")] private float _starBoxLinesPart2Duration = 0.2f;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/StarBox/Part2")] private Ease _starBoxLinesPart2Ease = Ease.OutElastic;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/LineTop"), ReadOnly]
        private string _animShowLineTop;
        /// <summary>
        /// The default 0 starts the width tween together with the panel's show delay; the move
        /// tween below has its own delay.
        /// </summary>
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/LineTop/Scale")] private float _lineTopScaleDelay;
        /// <summary>
        /// Both lines widen over 0.4 s, but their slides to y = 0 take 1 s (top) and 1.05 s
        /// (bottom), so the bottom line settles a little later.
        /// </summary>
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/LineTop/Scale")] private float _lineTopScaleDuration = 0.4f;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/LineTop/Scale")] private Ease _lineTopScaleEase = Ease.OutExpo;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/LineBottom"), ReadOnly]
        private string _animShowLineBottom;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/LineBottom/Scale")] private float _lineBtmScaleDelay;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/LineBottom/Scale")] private float _lineBtmScaleDuration = 0.4f;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/LineBottom/Scale")] private Ease _lineBtmScaleEase = Ease.OutExpo;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/Star")]
        private float _starDelay = 0.2f;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/Star")]
        private float _starDuration = 0.2f;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/Star")]
        private Ease _starEase = Ease.OutElastic;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/LineTop/Move")]
        private float _lineTopMoveDelay;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/LineTop/Move")]
        private float _lineTopMoveDuration = 1f;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/LineTop/Move")]
        private Ease _lineTopMoveEase = Ease.OutExpo;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/LineBottom/Move")]
        private float _lineBtmMoveDelay;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/LineBottom/Move")]
        private float _lineBtmMoveDuration = 1.05f;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/LineBottom/Move")]
        private Ease _lineBtmMoveEase = Ease.OutExpo;
        /// <summary>
        /// ShowTween passes each of these delay fields as both the fade duration and the delay.
        /// With 0.4 the counter starts 0.4 s after the show delay and takes 0.4 s to reach full
        /// alpha.
        /// </summary>
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/BlopsCounter")]
        private float _blopsCounterDelay = 0.4f;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/BlopsCounter")]
        private Ease _blopsCounterEase = Ease.OutQuad;
        /// <summary>
        /// Besides the counter postfix text, this delay and ease also time the GameCenter text and
        /// icon fades on show, and that delay is reused for their fade-out on hide.
        /// </summary>
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/BlopsCounterText")]
        private float _blopsCounterTextDelay = 0.6f;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/BlopsCounterText")]
        private Ease _blopsCounterTextEase = Ease.OutQuad;
        /// <summary>
        /// Most of the remaining show delays default to 0.6, so those elements fade in together
        /// unless they are changed in the inspector.
        /// </summary>
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/PrestigeLockedText")]
        private float _prestigeLockedTextDelay = 0.6f;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/PrestigeLockedText")]
        private Ease _prestigeLockedTextEase = Ease.OutQuad;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/PrestigeLockedIcon")]
        private float _prestigeLockedIconDelay = 0.6f;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/PrestigeLockedIcon")]
        private Ease _prestigeLockedIconEase = Ease.OutQuad;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/PrestigeUpgradeButtonIcon")]
        private float _prestigeUpgradeButtonIconDelay = 0.6f;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/PrestigeUpgradeButtonIcon")]
        private Ease _prestigeUpgradeButtonIconEase = Ease.OutQuad;
        // rank
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/PrestigeRank")]
        private float _prestigeRankDelay = 0.6f;
        /// <summary>
        /// The ease for the prestige rank text fade, which is timed by _prestigeRankDelay.
        /// </summary>
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/PrestigeRank")]
        private Ease _prestigeRankEase = Ease.OutQuad;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/PrestigeButton")]
        private float _prestigeButtonDelay = 0.6f;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/PrestigeButton")]
        private Ease _prestigeButtonEase = Ease.OutQuad;
        // rank explained
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/PrestigeRankExplained")]
        private float _prestigeRankExplainedDelay = 0.6f;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/PrestigeRankExplained")]
        private Ease _prestigeRankExplainedEase = Ease.OutQuad;
        /// <summary>
        /// This delay and ease drive both the upgrade button label and the button's own Image fade.
        /// </summary>
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/PrestigeUpgradeButton")]
        private float _prestigeUpgradeButtonDelay = 0.6f;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/PrestigeUpgradeButton")]
        private Ease _prestigeUpgradeButtonEase = Ease.OutQuad;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/PrestigeUpgradeExplained")]
        private float _prestigeUpgradeExplainedDelay = 0.6f;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/PrestigeUpgradeExplained")]
        private Ease _prestigeUpgradeExplainedEase = Ease.OutQuad;
        /// <summary>
        /// The prestige icon, the locked icon and the upgrade button icon each use their own delay
        /// and ease pair, but all default to 0.6 s and OutQuad.
        /// </summary>
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/PrestigeIcon")]
        private float _prestigeIconDelay = 0.6f;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/PrestigeIcon")]
        private Ease _prestigeIconEase = Ease.OutQuad;
        /// <summary>
        /// The level counter fields cover four graphics (text, fill, background, background fill),
        /// each timed separately so the bar can be staggered.
        /// </summary>
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/LevelCounter")]
        private float _levelCounterDelay = 0.6f;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/LevelCounter")]
        private Ease _levelCounterEase = Ease.OutQuad;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/LevelCounterFill")]
        private float _levelCounterFillDelay = 0.6f;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/LevelCounterFill")]
        private Ease _levelCounterFillEase = Ease.OutQuad;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/LevelProgressLabel")]
        private float _levelProgressLabelDelay = 0.6f;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/LevelProgressLabel")]
        private Ease _levelProgressLabelEase = Ease.OutQuad;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/LevelCounterBackground")]
        private float _levelCounterBackgroundDelay = 0.6f;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/LevelCounterBackground")]
        private Ease _levelCounterBackgroundEase = Ease.OutQuad;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/LevelCounterBackgroundFill")]
        private float _levelCounterBackgroundFillDelay = 0.6f;
        [SerializeField, FoldoutGroup(ANIM_SHOW + "/LevelCounterBackgroundFill")]
        private Ease _levelCounterBackgroundFillEase = Ease.OutQuad;
        #endregion
        #region hide
        [SerializeField, FoldoutGroup(ANIM_HIDE), ReadOnly]
        private string _animHide;
        [SerializeField, FoldoutGroup(ANIM_HIDE + "/Star"), ReadOnly]
        private string _starScale;
        /// <summary>
        /// Star hide used below max level: the star scales to 0.7 over 1 s linearly, and its
        /// OnComplete then scales it to 0.5 over 0.3 s with OutElastic.
        /// </summary>
        [SerializeField, FoldoutGroup(ANIM_HIDE + "/Star/Part 1")]
        private float _starScalePart1 = 0.7f;
        [SerializeField, FoldoutGroup(ANIM_HIDE + "/Star/Part 1")]
        private float _starScalePart1Duration = 1f;
        [SerializeField, FoldoutGroup(ANIM_HIDE + "/Star/Part 1")]
        private float _starScalePart1Delay = 0;
        [SerializeField, FoldoutGroup(ANIM_HIDE + "/Star/Part 1")]
        private Ease _starScalePart1Ease = Ease.Linear;
        /// <summary>
        /// Part 2 starts from Part 1's completion, so its delay adds on top of the 1 s Part 1.
        /// </summary>
        [SerializeField, FoldoutGroup(ANIM_HIDE + "/Star/Part 2")]
        private float _starScalePart2 = 0.5f;
        [SerializeField, FoldoutGroup(ANIM_HIDE + "/Star/Part 2")]
        private float _starScalePart2Duration = 0.3f;
        [SerializeField, FoldoutGroup(ANIM_HIDE + "/Star/Part 2")]
        private float _starScalePart2Delay = 0f;
        [SerializeField, FoldoutGroup(ANIM_HIDE + "/Star/Part 2")]
        private Ease _starScalePart2Ease = Ease.OutElastic;
        /// <summary>
        /// Used only when the level rank has reached max level; the star then fades instead of
        /// shrinking, and HideTween's -0.8 offset makes the 1 s delay effectively 0.2 s.
        /// </summary>
        [SerializeField, FoldoutGroup(ANIM_HIDE + "/Star Fade")]
        private float _starElementsFadeDuration = 0.3f;
        [SerializeField, FoldoutGroup(ANIM_HIDE + "/Star Fade")]
        private float _starElementsFadeDelay = 1f;
        [SerializeField, FoldoutGroup(ANIM_HIDE + "/Star Fade")]
        private Ease _starElementsFadeEase = Ease.OutQuad;
        /// <summary>
        /// Shared by almost every box element on hide; below max level they all begin fading after
        /// 1 s, matching the end of star Part 1.
        /// </summary>
        [SerializeField, FoldoutGroup(ANIM_HIDE + "/Panel Fade")]
        private float _boxElementsFadeDuration = 0.3f;
        [SerializeField, FoldoutGroup(ANIM_HIDE + "/Panel Fade")]
        private float _boxElementsFadeDelay = 1f;
        [SerializeField, FoldoutGroup(ANIM_HIDE + "/Panel Fade")]
        private Ease _boxElementsFadeEase = Ease.OutQuad;

        /// <summary>
        /// Set false in Show and true in OnShowComplete; OnClickClose ignores clicks while it is
        /// false.
        /// </summary>
        private bool _isShowComplete;

        /// <summary>
        /// The star's anchored position captured in Initialise; ResetAnimation writes it back on
        /// every reset.
        /// </summary>
        private Vector2 _orgPosStar;

        #endregion
        #region Message Classes
        /// <summary>
        /// These message objects are static and reused, so each dispatch first overwrites path, and
        /// any delay set on them stays for later dispatches from any instance.
        /// </summary>
        private static CStopAudio _audioStop = new CStopAudio();
        private static CPlayAudio _UIAudioMsg = new CPlayAudio() { channel = MixerChannels.UI };
        private static CPlayAudio _audioSFXMsg = new CPlayAudio() { channel = MixerChannels.SFX };
        #endregion

        #region localisation
        /// <summary>
        /// Key paths handed to LocalisationManager; each derived list copies the base and appends
        /// one key, e.g. { "panels", "levelPrestigeInfo", "totalBlopsCollected" }.
        /// </summary>
        static readonly List<string> _localisationBase = new List<string> { "panels", "levelPrestigeInfo" };
        static readonly List<string> _localisationTotalBlops = new List<string>(_localisationBase) { "totalBlopsCollected" };
        static readonly List<string> _localisationBlopsCounter = new List<string>(_localisationBase) { "blopsCounterPostfix" };
        static readonly List<string> _localisationPrestigeLocked = new List<string>(_localisationBase) { "prestigeLocked" };
        static readonly List<string> _localisationPrestigeRank = new List<string>(_localisationBase) { "prestigeRank" };
        static readonly List<string> _localisationPrestigeRankExplained = new List<string>(_localisationBase) { "prestigeRankExplained" };
        static readonly List<string> _localisationUpgrade = new List<string>(_localisationBase) { "prestigeUpgradeButton" };
        static readonly List<string> _localisationPrestigeUpgradeExplained = new List<string>(_localisationBase) { "prestigeUpgradeExplained" };
        /// <summary>
        /// Uses a different base path, and SetData replaces its third entry in place on every call,
        /// so the static list holds whichever key was chosen last.
        /// </summary>
        static readonly List<string> _localisationCompletedLevels = new List<string> { "panels", "prestigeLevel", "completedLevels" };
        #endregion
        #endregion

        //---PUBLIC METHODS---

        public override void Initialise()
        {
            // The base panel initialises first, then the star position is stored before
            // ResetAnimation reads it; swapping those two lines would reset the star to a zero
            // position.
            base.Initialise();
            _orgPosStar = _iconStar.rectTransform.anchoredPosition;
            // Fills currentBonusLevel early so that it is valid before the first SetData.
            CalculateBonusPercentage();
            ResetAnimation();
        }
        public void SetData()
        {
            // The bonus is recomputed first because the #BONUS# token below reads
            // currentBonusLevel.
            CalculateBonusPercentage();

            // A level rank at or below the start level chooses the "unlockedLevels" key; any
            // higher rank chooses "completedLevels".
            string completedLevelsString = SaveManager.saveData.levelRank <= _levelSettings.startLevel ? "unlockedLevels" : "completedLevels";

            _localisationCompletedLevels[2] = completedLevelsString;

            // Every lookup passes false as the second argument, and tokens such as #TOTALBLOPS#
            // are replaced in the returned template before formatting is fixed.
            string txtBlopsCounter = LocalisationManager.GetTextDataFromUI(_localisationTotalBlops, false);
            string txtPrestigeRank = LocalisationManager.GetTextDataFromUI(_localisationPrestigeRank, false);
            string txtPrestigeLocked = LocalisationManager.GetTextDataFromUI(_localisationPrestigeLocked, false);
            string txtPrestigeRankExplained = LocalisationManager.GetTextDataFromUI(_localisationPrestigeRankExplained, false);
            string txtPrestigeUpgradeExplained = LocalisationManager.GetTextDataFromUI(_localisationPrestigeRankExplained, false);

            // The upgrade explanation text is shown only while the prestige level component
            // reports its button as active.
            _txtPrestigeUpgradeExplained.enabled = _prestigeLevel.prestigeButtonActive;

            // The lifetime blop count is formatted with ToDisplayString before it is inserted into
            // the #TOTALBLOPS# token.
            _txtBlopsCounter.text = LocalisationManager.FixLocalizationFormatting(txtBlopsCounter.Replace("#TOTALBLOPS#", SaveManager.saveData.numLifetimeBlops.ToDisplayString()));
            _txtPrestigeRank.text = LocalisationManager.FixLocalizationFormatting(txtPrestigeRank.Replace("#PRESTIGERANK#", SaveManager.saveData.prestigeRank.ToString()));
            _txtPrestigeLockedText.text = LocalisationManager.FixLocalizationFormatting(txtPrestigeLocked.Replace("#MAXLEVEL#", _levelSettings.maxLevel.ToString()));
            // The bonus fraction becomes a whole percent, e.g. 0.2 × 100 = 20, or 0.125 × 100 =
            // 12.5, which rounds to 12 (Mathf.RoundToInt rounds halves to even). #RANK# is filled
            // with the level max, not the prestige rank.
            _txtPrestigeRankExplained.text = LocalisationManager.FixLocalizationFormatting(txtPrestigeRankExplained.Replace("#BONUS#", Mathf.RoundToInt(currentBonusLevel * 100).ToString()).Replace("#RANK#", _levelSettings.maxLevel.ToString()));

            _txtBlopsCounterText.text = LocalisationManager.FixLocalizationFormatting(LocalisationManager.GetTextDataFromUI(_localisationBlopsCounter, false));
            _txtPrestigeUpgradeButton.text = LocalisationManager.FixLocalizationFormatting(LocalisationManager.GetTextDataFromUI(_localisationUpgrade, false));
            _txtPrestigeUpgradeExplained.text = LocalisationManager.FixLocalizationFormatting(LocalisationManager.GetTextDataFromUI(_localisationPrestigeUpgradeExplained, false));
            string completedlevelmsg = LocalisationManager.FixLocalizationFormatting(LocalisationManager.GetTextDataFromUI(_localisationCompletedLevels, false));

            // TextMeshPro geometry and the canvas layout are rebuilt at once so the new strings
            // have their final size before the show tweens start in this frame, rather than on the
            // next canvas rebuild.
            _txtBlopsCounter.ForceMeshUpdate(); _txtBlopsCounterText.ForceMeshUpdate();
            _txtPrestigeLockedText.ForceMeshUpdate(); _txtPrestigeRank.ForceMeshUpdate();
            _txtPrestigeRankExplained.ForceMeshUpdate(); _txtPrestigeUpgradeButton.ForceMeshUpdate();
            _txtPrestigeUpgradeExplained.ForceMeshUpdate();

            Canvas.ForceUpdateCanvases();

            // The star sprite is refreshed on every SetData, so a change of prestige rank shows
            // the matching icon.
            _iconStar.sprite = _prestigeSettings.GetCurrentPrestigeIcon();
        }

        public override void Show(float delay = 0)
        {
            // Text is refreshed only when the base reports that the panel is not already showing,
            // so a repeat Show while visible keeps the current strings.
            if (!isShowing) {
                SetData();
            }

            // Any open-menu sound already playing is stopped before the same path is played again
            // on the UI channel, so quick repeat opens do not stack it.
            _audioStop.path = "SFX/OpenPrestigeMenu";
            Messenger.Dispatch(_audioStop);
            _UIAudioMsg.path = "SFX/OpenPrestigeMenu";
            Messenger.Dispatch(_UIAudioMsg);

            // Cleared before base.Show so that close clicks are ignored until the new show
            // animation reports completion.
            this._isShowComplete = false;

            // The blip button is hidden for the whole time the panel is open; OnHideComplete
            // brings it back.
            _blipButton.Hide();
            base.Show(delay);
        }

        public void CalculateBonusPercentage()
        {
            // Below the prestige start rank there is no bonus; for example, with startLevel 1 and
            // rank 0 the result is 0.
            if (SaveManager.saveData.prestigeRank < _prestigeSettings.startLevel) {
                currentBonusLevel = 0f;
            }
            else if (currentBonusLevel <= _levelSettings.maxLevel) {
                // Counts the ranks gained past the start. Example: rank 3, startLevel 1, start
                // 0.1, step 0.05 gives 0.1 + 2 × 0.05 = 0.2, and Math.Min then caps that at
                // maxBonusPercent.
                int prestigeLevel = SaveManager.saveData.prestigeRank - _prestigeSettings.startLevel;
                currentBonusLevel = Math.Min(_prestigeSettings.maxBonusPercent, (_prestigeSettings.startBonusPercent + prestigeLevel * _prestigeSettings.multiplierBonusPercent));
            }
        }
        //---PROTECTED/PRIVATE METHODS---

        #region Animation

        protected override void ShowTween(float delay, float animDuration = 0.6f)
        {
            // Stops every running tween on the animated elements first, so a show that interrupts
            // a hide starts from clean values and no leftover fade fights the new ones.
            _gameCenter.gameObject.SetActive(false);
            _underlay.DOKill();
            _box.DOKill();
            _iconStar.rectTransform.DOKill();
            _lineTop.DOKill();
            _lineBtm.rectTransform.DOKill();
            _lineBtm.DOKill();
            _lineBtm.rectTransform.DOKill();
            _txtBlopsCounter.DOKill();
            _txtBlopsCounterText.DOKill();
            _txtPrestigeLockedText.DOKill();
            _txtPrestigeRank.DOKill();
            _txtPrestigeRankExplained.DOKill();
            _txtPrestigeUpgradeButton.DOKill();
            _txtPrestigeUpgradeExplained.DOKill();
            _prestigeLockedIcon.DOKill();
            _prestigeIcon.DOKill();
            _levelCounter.DOKill();
            _levelCounterFill.DOKill();
            _levelProgressLabel.DOKill();
            _levelCounterBackground.DOKill();
            _levelCounterBackgroundFill.DOKill();
            _prestigeUpgradeButton.GetComponent<Image>().DOKill();

            // Puts scales, star position, line positions and several alphas back to their start
            // state. The text and icon fades below are not reset here, so each fades from its
            // current alpha, which is 0 after a completed hide.
            ResetAnimation();

            // Every tween below adds the caller's delay to its own delay, so the whole sequence
            // shifts together.
            _underlay.DOFade(_underlayAlpha, _underlayDuration)
                .SetDelay(delay)
                .SetEase(_underlayEase);

            // The empty OnStart does nothing; the OnComplete starts the second, elastic stage that
            // takes the box from 0.95 to 1.
            _box.DOScale(_starBoxLinesPart1Scale, _starBoxLinesPart1Duration)
                .SetDelay(delay + _starBoxLinesPart1Delay)
                .SetEase(_starBoxLinesPart1Ease)
                .OnStart(() =>
                {
                })
                .OnComplete(() =>
                {
                    _box.DOScale(1, _starBoxLinesPart2Duration)
                        .SetEase(_starBoxLinesPart2Ease);
                });

            // The lines widen from half width to full width while they also slide from the box
            // edges to the centre.
            _lineTop.rectTransform.DOScaleX(1, _lineTopScaleDuration)
                .SetDelay(delay + _lineTopScaleDelay)
                .SetEase(_lineTopScaleEase);

            _lineBtm.rectTransform.DOScaleX(1, _lineBtmScaleDuration)
               .SetDelay(delay + _lineBtmScaleDelay)
               .SetEase(_lineBtmScaleEase);

            _iconStar.rectTransform.DOScale(1, _starDuration)
                .SetDelay(delay + _starDelay)
                .SetEase(_starEase);

            // Both lines slide to y = 0. ResetAnimationLines has placed the top line near the
            // bottom edge and the bottom line near the top edge, so they cross as they move.
            _lineTop.rectTransform.DOAnchorPosY(0, _lineTopMoveDuration)
                .SetDelay(delay + _lineTopMoveDelay)
                .SetEase(_lineTopMoveEase);

            _lineBtm.rectTransform.DOAnchorPosY(0, _lineBtmMoveDuration)
                .SetDelay(delay + _lineBtmMoveDelay)
                .SetEase(_lineBtmMoveEase);

            // Target alpha 1, with the delay field used as the duration as well.
            _txtBlopsCounter.DOFade(1, _blopsCounterDelay)
                .SetDelay(delay + _blopsCounterDelay)
                .SetEase(_blopsCounterEase);

            _txtBlopsCounterText.DOFade(1, _blopsCounterTextDelay)
                .SetDelay(delay + _blopsCounterTextDelay)
                .SetEase(_blopsCounterTextEase);

            // The GameCenter text and icon share the counter postfix text's delay and ease, so
            // these three appear together.
            _txtGameCenter.DOFade(1, _blopsCounterTextDelay)
                .SetDelay(delay + _blopsCounterTextDelay)
                .SetEase(_blopsCounterTextEase);

            _iconGameCenter.DOFade(1, _blopsCounterTextDelay)
               .SetDelay(delay + _blopsCounterTextDelay)
               .SetEase(_blopsCounterTextEase);

            _txtPrestigeLockedText.DOFade(1, _prestigeLockedTextDelay)
                .SetDelay(delay + _prestigeLockedTextDelay)
                .SetEase(_prestigeLockedTextEase);

            _txtPrestigeRank.DOFade(1, _prestigeRankDelay)
                .SetDelay(delay + _prestigeRankDelay)
                .SetEase(_prestigeRankEase);

            _txtPrestigeRankExplained.DOFade(1, _prestigeRankExplainedDelay)
                .SetDelay(delay + _prestigeRankExplainedDelay)
                .SetEase(_prestigeRankExplainedEase);

            _txtPrestigeUpgradeButton.DOFade(1, _prestigeUpgradeButtonDelay)
                .SetDelay(delay + _prestigeUpgradeButtonDelay)
                .SetEase(_prestigeUpgradeButtonEase);

            _txtPrestigeUpgradeExplained.DOFade(1, _prestigeUpgradeExplainedDelay)
                .SetDelay(delay + _prestigeUpgradeExplainedDelay)
                .SetEase(_prestigeUpgradeExplainedEase);

            _prestigeLockedIcon.DOFade(1, _prestigeLockedIconDelay)
                 .SetDelay(delay + _prestigeLockedIconDelay)
                 .SetEase(_prestigeLockedIconEase);

            _prestigeIcon.DOFade(1, _prestigeIconDelay)
                 .SetDelay(delay + _prestigeIconDelay)
                 .SetEase(_prestigeIconEase);

            _levelCounter.DOFade(1, _levelCounterDelay)
                 .SetDelay(delay + _levelCounterDelay)
                 .SetEase(_levelCounterEase);

            _levelCounterFill.DOFade(1, _levelCounterFillDelay)
                 .SetDelay(delay + _levelCounterFillDelay)
                 .SetEase(_levelCounterFillEase);

            _levelProgressLabel.DOFade(1, _levelProgressLabelDelay)
                 .SetDelay(delay + _levelProgressLabelDelay)
                 .SetEase(_levelProgressLabelEase);

            _levelCounterBackground.DOFade(1, _levelCounterBackgroundDelay)
                 .SetDelay(delay + _levelCounterBackgroundDelay)
                 .SetEase(_levelCounterBackgroundEase);

            _levelCounterBackgroundFill.DOFade(1, _levelCounterBackgroundFillDelay)
                 .SetDelay(delay + _levelCounterBackgroundFillDelay)
                 .SetEase(_levelCounterBackgroundFillEase);

            _prestigeUpgradeButtonIcon.DOFade(1, _prestigeUpgradeButtonIconDelay)
                 .SetDelay(delay + _prestigeUpgradeButtonIconDelay)
                 .SetEase(_prestigeUpgradeButtonIconEase);

            // The upgrade button's Image fades with the same timing as its label on the line
            // above.
            _prestigeUpgradeButton.GetComponent<Image>().DOFade(1, _prestigeUpgradeButtonDelay)
                 .SetDelay(delay + _prestigeUpgradeButtonDelay)
                 .SetEase(_prestigeUpgradeButtonEase);
            // The base tween runs after the panel's own tweens are queued and receives only the
            // delay.
            base.ShowTween(delay);
        }

        protected override void HideTween(float delay, float animDuration = 0.6f)
        {
            // The base hide runs first; the tweens below are timed by their own delay fields.
            base.HideTween(delay, animDuration);

            // The offset stays 0 below max level; at max level it becomes -0.8 and pulls every
            // fade earlier.
            float addedFadeDelay = 0;

            // Below max level the star shrinks in two stages and keeps its alpha; at max level or
            // above it fades out instead.
            if (SaveManager.saveData.levelRank < _levelSettings.maxLevel) {

                _iconStar.DOKill();
                _iconStar.transform.DOScale(_starScalePart1, _starScalePart1Duration)
                .SetDelay(_starScalePart1Delay)
                .SetEase(_starScalePart1Ease)
                .OnComplete(() =>
                {
                    // This second scale starts only when Part 1 finishes, from 0.7 down to
                    // _starScalePart2.
                    _iconStar.transform.DOScale(_starScalePart2, _starScalePart2Duration)
                    .SetDelay(_starScalePart2Delay)
                    .SetEase(_starScalePart2Ease);
                });
            }
            else {
                // With the defaults the fade delay becomes 1 − 0.8 = 0.2 s, so at max level the
                // panel starts fading almost at once instead of waiting for the 1 s star shrink.
                addedFadeDelay = -0.8f;
                _iconStar.DOKill();
                _iconStar.DOFade(0, _starElementsFadeDuration)
                .SetDelay(_starElementsFadeDelay + addedFadeDelay)
                .SetEase(_starElementsFadeEase);
            }

            // Each element is killed before fading to 0, so a show tween still running cannot pull
            // its alpha back up.
            _boxBackground.DOKill();
            _boxBackground.DOFade(0, _boxElementsFadeDuration)
                 .SetDelay(_boxElementsFadeDelay + addedFadeDelay)
                 .SetEase(_boxElementsFadeEase);

            _lineTop.DOKill();
            _lineTop.DOFade(0, _boxElementsFadeDuration)
                 .SetDelay(_boxElementsFadeDelay + addedFadeDelay)
                 .SetEase(_boxElementsFadeEase);

            _lineBtm.DOKill();
            _lineBtm.DOFade(0, _boxElementsFadeDuration)
                 .SetDelay(_boxElementsFadeDelay + addedFadeDelay)
                 .SetEase(_boxElementsFadeEase);

            _txtBlopsCounter.DOKill();
            _txtBlopsCounter.DOFade(0, _boxElementsFadeDuration)
                 .SetDelay(_boxElementsFadeDelay + addedFadeDelay)
                 .SetEase(_boxElementsFadeEase);

            _txtBlopsCounterText.DOKill();
            _txtBlopsCounterText.DOFade(0, _boxElementsFadeDuration)
                 .SetDelay(_boxElementsFadeDelay + addedFadeDelay)
                 .SetEase(_boxElementsFadeEase);

            // The GameCenter fades are timed from _blopsCounterTextDelay rather than the box fade
            // delay, with the same max level offset added.
            _txtGameCenter.DOFade(0, _boxElementsFadeDuration)
                 .SetDelay(_blopsCounterTextDelay + addedFadeDelay)
                 .SetEase(_boxElementsFadeEase);

            _iconGameCenter.DOFade(0, _boxElementsFadeDuration)
                 .SetDelay(_blopsCounterTextDelay + addedFadeDelay)
                 .SetEase(_boxElementsFadeEase);

            _underlay.DOKill();
            _underlay.DOFade(0, _boxElementsFadeDuration)
                 .SetDelay(_boxElementsFadeDelay + addedFadeDelay)
                 .SetEase(_boxElementsFadeEase);

            _txtPrestigeLockedText.DOKill();
            _txtPrestigeLockedText.DOFade(0, _boxElementsFadeDuration)
                 .SetDelay(_boxElementsFadeDelay + addedFadeDelay)
                 .SetEase(_boxElementsFadeEase);

            _txtPrestigeRank.DOKill();
            _txtPrestigeRank.DOFade(0, _boxElementsFadeDuration)
                 .SetDelay(_boxElementsFadeDelay + addedFadeDelay)
                 .SetEase(_boxElementsFadeEase);

            _txtPrestigeRankExplained.DOKill();
            _txtPrestigeRankExplained.DOFade(0, _boxElementsFadeDuration)
                 .SetDelay(_boxElementsFadeDelay + addedFadeDelay)
                 .SetEase(_boxElementsFadeEase);

            _txtPrestigeUpgradeButton.DOKill();
            _txtPrestigeUpgradeButton.DOFade(0, _boxElementsFadeDuration)
                 .SetDelay(_boxElementsFadeDelay + addedFadeDelay)
                 .SetEase(_boxElementsFadeEase);

            _txtPrestigeUpgradeExplained.DOKill();
            _txtPrestigeUpgradeExplained.DOFade(0, _boxElementsFadeDuration)
                 .SetDelay(_boxElementsFadeDelay + addedFadeDelay)
                 .SetEase(_boxElementsFadeEase);

            _prestigeLockedIcon.DOKill();
            _prestigeLockedIcon.DOFade(0, _boxElementsFadeDuration)
                 .SetDelay(_boxElementsFadeDelay + addedFadeDelay)
                 .SetEase(_boxElementsFadeEase);

            _prestigeIcon.DOKill();
            _prestigeIcon.DOFade(0, _boxElementsFadeDuration)
                 .SetDelay(_boxElementsFadeDelay + addedFadeDelay)
                 .SetEase(_boxElementsFadeEase);

            _levelCounter.DOKill();
            _levelCounter.DOFade(0, _boxElementsFadeDuration)
                 .SetDelay(_boxElementsFadeDelay + addedFadeDelay)
                 .SetEase(_boxElementsFadeEase);

            _levelCounterFill.DOKill();
            _levelCounterFill.DOFade(0, _boxElementsFadeDuration)
                 .SetDelay(_boxElementsFadeDelay + addedFadeDelay)
                 .SetEase(_boxElementsFadeEase);

            _levelProgressLabel.DOKill();
            _levelProgressLabel.DOFade(0, _boxElementsFadeDuration)
                 .SetDelay(_boxElementsFadeDelay + addedFadeDelay)
                 .SetEase(_boxElementsFadeEase);

            _levelCounterBackground.DOKill();
            _levelCounterBackground.DOFade(0, _boxElementsFadeDuration)
                 .SetDelay(_boxElementsFadeDelay + addedFadeDelay)
                 .SetEase(_boxElementsFadeEase);

            _levelCounterBackgroundFill.DOKill();
            _levelCounterBackgroundFill.DOFade(0, _boxElementsFadeDuration)
                 .SetDelay(_boxElementsFadeDelay + addedFadeDelay)
                 .SetEase(_boxElementsFadeEase);

            _prestigeUpgradeButtonIcon.DOKill();
            _prestigeUpgradeButtonIcon.DOFade(0, _boxElementsFadeDuration)
                 .SetDelay(_boxElementsFadeDelay + addedFadeDelay)
                 .SetEase(_boxElementsFadeEase);

            // The button Image is fetched twice here, once to kill its tweens and once to fade it.
            _prestigeUpgradeButton.GetComponent<Image>().DOKill();
            _prestigeUpgradeButton.GetComponent<Image>().DOFade(0, _boxElementsFadeDuration)
                 .SetDelay(_boxElementsFadeDelay + addedFadeDelay)
                 .SetEase(_boxElementsFadeEase);
        }
        #endregion
        #region Animation Events

        protected override void OnShowComplete()
        {
            base.OnShowComplete();
            // Releases the close guard used in OnClickClose.
            this._isShowComplete = true;
        }

        protected override void OnHideComplete()
        {
            base.OnHideComplete();
            // The object is activated before Show is called on the button, undoing the Hide done
            // in this panel's Show.
            this._blipButton.gameObject.SetActive(true);
            this._blipButton.Show();

            // Resetting after the hide leaves the panel collapsed and invisible with full alpha
            // restored, ready for the next ShowTween.
            ResetAnimation();
        }
        #endregion
        private void ResetAnimation()
        {
            // Tweens are killed before values are set, so a running tween cannot overwrite the
            // start state on its next update.
            _underlay.DOKill();
            _box.DOKill();
            _boxBackground.DOKill();
            _iconStar.rectTransform.DOKill();
            _lineTop.DOKill(); _lineTop.rectTransform.DOKill();
            _lineBtm.DOKill(); _lineBtm.rectTransform.DOKill();

            // The backdrop starts fully transparent; only its alpha is changed, and the colour
            // stays as set in the scene.
            var color = _underlay.color;
            color.a = 0;
            _underlay.color = color;

            // Box and star use uniform scale from single floats, while the lines use the stored
            // Vector3 values that halve only X.
            _box.localScale = Vector3.one * _boxScale;
            _iconStar.rectTransform.localScale = Vector3.one * _iconStarScale;
            _lineTop.rectTransform.localScale = _lineTopScale;
            _lineBtm.rectTransform.localScale = _lineBtmScale;
            _iconStar.rectTransform.anchoredPosition = _orgPosStar;

            // These four alphas return to 1 because HideTween fades them to 0; the text alphas are
            // left as they are.
            color = _boxBackground.color; color.a = 1; _boxBackground.color = color;
            color = _iconStar.color; color.a = 1; _iconStar.color = color;
            color = _lineTop.color; color.a = 1; _lineTop.color = color;
            color = _lineBtm.color; color.a = 1; _lineBtm.color = color;

            ResetAnimationLines();
        }
        private void ResetAnimationLines()
        {
            _lineTop.rectTransform.anchoredPosition = new Vector2(_lineTop.rectTransform.anchoredPosition.x, -_box.sizeDelta.y / 2 + _lineTop.rectTransform.sizeDelta.y / 2);
            // The X for the bottom line is read from the top line's position that was set on the
            // line above.
            _lineBtm.rectTransform.anchoredPosition = new Vector2(_lineTop.rectTransform.anchoredPosition.x, _box.sizeDelta.y / 2 - _lineBtm.rectTransform.sizeDelta.y / 2);
        }

        protected override void OnClickClose(BasicButton baseBtn)
        {
            //critical This means that you cant press closse before all animations has been completed otherwise you get in a race condition.
            if (!this._isShowComplete) return;

            // Stops and replays the close sound on the UI channel.
            _audioStop.path = "SFX/ClosePrestigeMenu";
            Messenger.Dispatch(_audioStop);
            _UIAudioMsg.path = "SFX/ClosePrestigeMenu";
            Messenger.Dispatch(_UIAudioMsg);

            _audioSFXMsg.path = "SFX/Logo";
            // Queues the logo sound on the SFX channel with a 0.5 s delay; the delay stays set on
            // the shared static message.
            _audioSFXMsg.delay = .5f;
            Messenger.Dispatch(_audioSFXMsg);

            // The base close, which leads to the hide animation, runs only after the sounds have
            // been dispatched.
            base.OnClickClose(baseBtn);
        }
    }
}
