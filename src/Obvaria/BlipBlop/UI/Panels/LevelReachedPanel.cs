/*
 * Runs the full-screen panel shown when the player reaches a new level rank. SetData fills the
 * title and body from localisation keys, replaces #RANK# in the body, sets the star sprite and
 * places the two lines at the box edges. Show stops four frenzy sounds, hides the blip button and
 * hands over to the base panel. ShowTween and HideTween drive DOTween animations on the underlay,
 * box, star, lines and text. After a hide, ResetAnimation puts every element back in its start
 * state so the next show animates from the same values, and close clicks are ignored until the
 * show completes.
 */
using System.Collections.Generic;
using SollaVik.Audio;
using static SollaVik.Audio.AudioMessages;
using SollaVik.Localisation;
using SollaVik.UI.Buttons;
using SollaVik.UI.Panels;
using Obvaria.BlipBlop.BlipParticles;
using Obvaria.BlipBlop.Data.ScriptableObjects;
using Obvaria.BlipBlop.Managers;
using Obvaria.BlipBlop.UI.Buttons;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using DG.Tweening;

namespace Obvaria.BlipBlop.UI.Panels
{
    /// <summary>
    /// Panel whose show and hide are built from independent DOTween tweens, each offset by the
    /// caller's delay plus a per-element delay from the inspector, rather than from a single
    /// sequence.
    /// </summary>
    public class LevelReachedPanel : BlipBasePanel
    {
        [SerializeField]
        private Image _underlay = default;
        [SerializeField]
        private RectTransform _box = default;
        [SerializeField]
        private Image _boxBackground = default;
        [SerializeField]
        private Image _iconStar = default;
        [SerializeField]
        private Image _lineTop = default;
        [SerializeField]
        private Image _lineBtm = default;
        [SerializeField]
        private ParticleSystem _psBurstLarge = default;
        [SerializeField]
        private ParticleSystem _psBurstFinale = default;
        [SerializeField]
        private ParticleSystem _psBurstFinaleSecondary = default;
        [SerializeField]
        private TextMeshProUGUI _txtTitle = default;
        [SerializeField]
        private TextMeshProUGUI _txtBody = default;
        /// <summary>
        /// Triggered at the start of the hide, but only while the rank is below the level settings'
        /// maximum.
        /// </summary>
        [SerializeField]
        private RankPathGenerator _pathGenerator = default;
        [SerializeField]
        private BlipButton _blipButton = default;
        /// <summary>
        /// Supplies startLevel (title/body wording), maxLevel (which hide path runs) and the
        /// current level data used for the rank number.
        /// </summary>
        [SerializeField]
        private LevelSettings _levelSettings = default;
        [SerializeField]
        private PrestigeSettings _prestigeSettings = default;        

        /// <summary>
        /// Builds slash-separated foldout paths for the Odin inspector, e.g. ANIM_SHOW becomes
        /// "Animation/Show" and ANIM_SHOW + "/Underlay" nests one level deeper.
        /// </summary>
        private const string ANIM = "Animation";
        private const string ANIM_INIT = ANIM + "/" + "Initial Values";
        private const string ANIM_SHOW = ANIM + "/" + "Show";
        private const string ANIM_HIDE = ANIM + "/" + "Hide";

        [FoldoutGroup(ANIM)]
        [SerializeField, ReadOnly]
        private string _anim = default;

        /// <summary>
        /// Start values written by ResetAnimation; with _boxScale at 0 the box begins collapsed and
        /// ShowTween grows it.
        /// </summary>
        [FoldoutGroup(ANIM_INIT)]
        [SerializeField]
        private float _boxScale = 0f;
        [FoldoutGroup(ANIM_INIT)]
        [SerializeField]
        private float _iconStarScale = 0.9f;
        /// <summary>
        /// Only x is halved, and ShowTween animates x back to 1, so each line widens from half
        /// length.
        /// </summary>
        [FoldoutGroup(ANIM_INIT)]
        [SerializeField]
        private Vector3 _lineTopScale = new Vector3(0.5f, 1f, 1f);
        [FoldoutGroup(ANIM_INIT)]
        [SerializeField]
        private Vector3 _lineBtmScale = new Vector3(0.5f, 1f, 1f);

        [FoldoutGroup(ANIM_SHOW)]
        [SerializeField, ReadOnly]
        private string _animShow = default;

        [FoldoutGroup(ANIM_SHOW + "/Underlay")]
        [SerializeField]
        private float _underlayAlpha = 0.9f;
        [FoldoutGroup(ANIM_SHOW + "/Underlay")]
        [SerializeField]
        private float _underlayDuration = 0.5f;
        [FoldoutGroup(ANIM_SHOW + "/Underlay")]
        [SerializeField]
        private Ease _underlayEase = Ease.OutQuad;

        [FoldoutGroup(ANIM_SHOW + "/StarBox", 0)]
        [SerializeField, ReadOnly]
        private string _animShowStarBox = default;
        /// <summary>
        /// The box overshoots in two stages: it scales to _starBoxLinesPart1Scale (0.95) over 0.1s
        /// after a 0.1s delay, then Part2 settles it at 1 with an elastic ease over 0.2s.
        /// </summary>
        [FoldoutGroup(ANIM_SHOW + "/StarBox/Part1", 0)]
        [SerializeField]
        private float _starBoxLinesPart1Delay = 0.1f;
        [FoldoutGroup(ANIM_SHOW + "/StarBox/Part1", 0)]
        [SerializeField]
        private float _starBoxLinesPart1Scale = 0.95f;
        [FoldoutGroup(ANIM_SHOW + "/StarBox/Part1", 0)]
        [SerializeField]
        private float _starBoxLinesPart1Duration = 0.1f;
        [FoldoutGroup(ANIM_SHOW + "/StarBox/Part1", 0)]
        [SerializeField]
        private Ease _starBoxLinesPart1Ease = Ease.OutQuad;
        [FoldoutGroup(ANIM_SHOW + "/StarBox/Part2", 0)]
        [SerializeField]
        private float _starBoxLinesPart2Duration = 0.2f;
        [FoldoutGroup(ANIM_SHOW + "/StarBox/Part2", 0)]
        [SerializeField]
        private Ease _starBoxLinesPart2Ease = Ease.OutElastic;               


        [FoldoutGroup(ANIM_SHOW + "/LineTop", 0)]
        [SerializeField, ReadOnly]
        private string _animShowLineTop = default;
        [FoldoutGroup(ANIM_SHOW + "/LineTop/Scale", 0)]
        [SerializeField]
        private float _lineTopScaleDelay = default;
        [FoldoutGroup(ANIM_SHOW + "/LineTop/Scale", 0)]
        [SerializeField]
        private float _lineTopScaleDuration = 0.4f;
        [FoldoutGroup(ANIM_SHOW + "/LineTop/Scale", 0)]
        [SerializeField]
        private Ease _lineTopScaleEase = Ease.OutExpo;

        [FoldoutGroup(ANIM_SHOW + "/LineBottom", 0)]
        [SerializeField, ReadOnly]
        private string _animShowLineBottom = default;
        [FoldoutGroup(ANIM_SHOW + "/LineBottom/Scale", 0)]
        [SerializeField]
        private float _lineBtmScaleDelay = default;
        [FoldoutGroup(ANIM_SHOW + "/LineBottom/Scale", 0)]
        [SerializeField]
        private float _lineBtmScaleDuration = 0.4f;
        [FoldoutGroup(ANIM_SHOW + "/LineBottom/Scale", 0)]
        [SerializeField]
        private Ease _lineBtmScaleEase = Ease.OutExpo;

        /// <summary>
        /// The star grows from _iconStarScale (0.9) to 1 over 0.2s, starting 0.2s after the show
        /// delay.
        /// </summary>
        [FoldoutGroup(ANIM_SHOW + "/Star", 0)]
        [SerializeField]
        private float _starDelay = 0.2f;
        [FoldoutGroup(ANIM_SHOW + "/Star", 0)]
        [SerializeField]
        private float _starDuration = 0.2f;
        [FoldoutGroup(ANIM_SHOW + "/Star", 0)]
        [SerializeField]
        private Ease _starEase = Ease.OutElastic;

        /// <summary>
        /// Move delays default to 0, so the lines begin sliding toward the centre as soon as the
        /// show delay ends.
        /// </summary>
        [FoldoutGroup(ANIM_SHOW + "/LineTop/Move", 0)]
        [SerializeField]
        private float _lineTopMoveDelay = default;
        [FoldoutGroup(ANIM_SHOW + "/LineTop/Move", 0)]
        [SerializeField]
        private float _lineTopMoveDuration = 1f;
        [FoldoutGroup(ANIM_SHOW + "/LineTop/Move", 0)]
        [SerializeField]
        private Ease _lineTopMoveEase = Ease.OutExpo;

        [FoldoutGroup(ANIM_SHOW + "/LineBottom/Move", 0)]
        [SerializeField]
        private float _lineBtmMoveDelay = default;
        [FoldoutGroup(ANIM_SHOW + "/LineBottom/Move", 0)]
        [SerializeField]
        private float _lineBtmMoveDuration = 1.05f;
        [FoldoutGroup(ANIM_SHOW + "/LineBottom/Move", 0)]
        [SerializeField]
        private Ease _lineBtmMoveEase = Ease.OutExpo;

        [FoldoutGroup(ANIM_SHOW + "/Title", 0)]
        [SerializeField]
        private float _titleDelay = 0.4f;
        [FoldoutGroup(ANIM_SHOW + "/Title", 0)]
        [SerializeField]
        private float _titleDuration = 0.3f;
        [FoldoutGroup(ANIM_SHOW + "/Title", 0)]
        [SerializeField]
        private Ease _titleEase = Ease.OutQuad;

        [FoldoutGroup(ANIM_SHOW + "/Body", 0)]
        [SerializeField]
        private float _bodyDelay = 0.6f;
        [FoldoutGroup(ANIM_SHOW + "/Body", 0)]
        [SerializeField]
        private float _bodyDuration = 0.3f;
        [FoldoutGroup(ANIM_SHOW + "/Body", 0)]
        [SerializeField]
        private Ease _bodyEase = Ease.OutQuad;

        [FoldoutGroup(ANIM_HIDE, 0)]
        [SerializeField, ReadOnly]
        private string _animHide = default;

        [FoldoutGroup(ANIM_HIDE + "/Star", 0)]
        [SerializeField, ReadOnly]
        private string _starScale = default;

        /// <summary>
        /// Hide-only star shrink used below max level: to 0.7 over 1s linear, then to 0.5 with an
        /// elastic ease.
        /// </summary>
        [FoldoutGroup(ANIM_HIDE + "/Star/Part 1", 0)]
        [SerializeField]
        private float _starScalePart1Delay = default;
        [FoldoutGroup(ANIM_HIDE + "/Star/Part 1", 0)]
        [SerializeField]
        private float _starScalePart1 = 0.7f;
        [FoldoutGroup(ANIM_HIDE + "/Star/Part 1", 0)]
        [SerializeField]
        private float _starScalePart1Duration = 1f;
        [FoldoutGroup(ANIM_HIDE + "/Star/Part 1", 0)]
        [SerializeField]
        private Ease _starScalePart1Ease = Ease.Linear;

        [FoldoutGroup(ANIM_HIDE + "/Star/Part 2", 0)]
        [SerializeField]
        private float _starScalePart2Delay = default;
        [FoldoutGroup(ANIM_HIDE + "/Star/Part 2", 0)]
        [SerializeField]
        private float _starScalePart2 = 0.5f;
        [FoldoutGroup(ANIM_HIDE + "/Star/Part 2", 0)]
        [SerializeField]
        private float _starScalePart2Duration = 0.3f;
        [FoldoutGroup(ANIM_HIDE + "/Star/Part 2", 0)]
        [SerializeField]
        private Ease _starScalePart2Ease = Ease.OutElastic;

        /// <summary>
        /// Used only at max level, where hideDuration of -0.8 turns the default 1s delay into 0.2s.
        /// </summary>
        [FoldoutGroup(ANIM_HIDE + "/Star Fade", 0)]
        [SerializeField]
        private float _starElementsFadeDuration = 0.3f;
        [FoldoutGroup(ANIM_HIDE + "/Star Fade", 0)]
        [SerializeField]
        private float _starElementsFadeDelay = 1f;
        [FoldoutGroup(ANIM_HIDE + "/Star Fade", 0)]
        [SerializeField]
        private Ease _starElementsFadeEase = Ease.OutQuad;

        /// <summary>
        /// The same duration, delay and ease fade the box background, both lines, both texts and
        /// the underlay.
        /// </summary>
        [FoldoutGroup(ANIM_HIDE + "/Panel Fade", 0)]
        [SerializeField]
        private float _boxElementsFadeDuration = 0.3f;
        [FoldoutGroup(ANIM_HIDE + "/Panel Fade", 0)]
        [SerializeField]
        private float _boxElementsFadeDelay = 1f;
        [FoldoutGroup(ANIM_HIDE + "/Panel Fade", 0)]
        [SerializeField]
        private Ease _boxElementsFadeEase = Ease.OutQuad;        

        /// <summary>
        /// Set by OnShowComplete and cleared by Show; OnClickClose ignores clicks while it is
        /// false.
        /// </summary>
        private bool _isShowComplete = false;
        /// <summary>
        /// Captured once in Initialise and written back by ResetAnimation on every reset.
        /// </summary>
        private Vector2 _orgPosStar = default;

        /// <summary>
        /// Static message objects shared by every instance; their path is overwritten before each
        /// dispatch.
        /// </summary>
        private static CPlayAudio _audioUIMsg = new CPlayAudio { channel = MixerChannels.UI };
        private static CStopAudio _audioStop = new CStopAudio();
        /// <summary>
        /// Key path for the UI localisation lookup; SetData overwrites index 2 ("tierID") with
        /// "unlockedLevels" or "completedLevels".
        /// </summary>
        private static List<string> _localisationBase = new List<string>()
        {
            "panels",
            "prestigeLevel",
            "tierID"
        };
        /// <summary>
        /// Copies the base keys and appends "title", giving e.g. panels, prestigeLevel,
        /// unlockedLevels, title once SetData runs. Being static, the index-2 change is shared by
        /// all instances.
        /// </summary>
        private static List<string> _localisationTitle = new List<string>(_localisationBase)
            { "title" };
        private static List<string> _localisationBody = new List<string>(_localisationBase)
            { "body" };        

        /// <summary>
        /// Order matters: the star position must be stored before ResetAnimation, which writes
        /// _orgPosStar back to the star.
        /// </summary>
        public override void Initialise()
        {
            base.Initialise();
            _orgPosStar = _iconStar.rectTransform.anchoredPosition;
            ResetAnimation();
        }        

        public void SetData()
        {
            // Rank at or below startLevel uses the unlocked wording, otherwise completed; e.g.
            // with startLevel 1, rank 1 gives "unlockedLevels" and rank 3 gives "completedLevels".
            string levelType = SaveManager.saveData.levelRank <= _levelSettings.startLevel ? "unlockedLevels" : "completedLevels";
            _localisationTitle[2] = levelType;
            _txtTitle.text = LocalisationManager.FixLocalizationFormatting(LocalisationManager.GetTextDataFromUI(_localisationTitle));
            _localisationBody[2] = levelType;
            string message = LocalisationManager.GetTextDataFromUI(_localisationBody);
            var currentLevelData = _levelSettings.GetCurrentLevelData();
            // With no current level data the body shows "???" in place of #RANK#.
            string rank = currentLevelData == null ? "???" : currentLevelData.level.ToString();
            message = LocalisationManager.FixLocalizationFormatting(message.Replace("#RANK#", rank));
            _txtBody.text = message;
            // Forces text meshes and canvas layout to refresh now instead of at end of frame,
            // before ResetAnimationLines reads sizeDelta values.
            _txtTitle.ForceMeshUpdate();
            _txtBody.ForceMeshUpdate();
            Canvas.ForceUpdateCanvases();            
            _iconStar.sprite = _prestigeSettings.GetCurrentPrestigeIcon();
            ResetAnimationLines();
        }            

        public override void Show(float delay = 0)
        {
            // Data is refreshed only when the panel is not already showing, so a repeat Show does
            // not rewrite text or snap the lines back to the edges mid-animation.
            if (!isShowing) SetData();
            _isShowComplete = false;
            // One stop message is reused for four paths, each dispatched right after its path is
            // set.
            _audioStop.path = "SFX/BlipFrenzy/BlipFrenzyTransition_02";
            SollaVik.Messenger.Dispatch(_audioStop);
            _audioStop.path = "SFX/BlipFrenzy/BlipFrenzyTransition_01";
            SollaVik.Messenger.Dispatch(_audioStop);
            _audioStop.path = "SFX/BlipFrenzy/BlipFrenzyLoop_01";
            SollaVik.Messenger.Dispatch(_audioStop);
            _audioStop.path = "SFX/BlipFrenzy/BlipFrenzyLoop_02";
            SollaVik.Messenger.Dispatch(_audioStop);
            // Hidden for as long as the panel is up; ResetAnimation reactivates and shows it after
            // the hide completes.
            _blipButton.Hide();
            base.Show(delay);
        }        

        protected override void ShowTween(float delay, float animDuration = 0.6F)
        {
            // Killing earlier tweens first keeps a still-running hide or show tween from fighting
            // the new ones over the same properties.
            _underlay.DOKill();

            _box.DOKill();
            _iconStar.rectTransform.DOKill();
            _lineTop.DOKill();
            _lineTop.rectTransform.DOKill();
            _lineBtm.DOKill();
            _lineBtm.rectTransform.DOKill();
            _txtTitle.DOKill();
            _txtBody.DOKill();

            _underlay.DOFade(_underlayAlpha, _underlayDuration).SetDelay(delay).SetEase(_underlayEase);           

            // The particles fire from OnStart, so they appear when the box starts growing, not
            // when the call is made: 1 finale, 4 secondary and 10 large particles. The OnComplete
            // tween has no delay and starts right after part 1 ends.
            _box.DOScale(_starBoxLinesPart1Scale, _starBoxLinesPart1Duration).SetDelay(delay + _starBoxLinesPart1Delay).SetEase(_starBoxLinesPart1Ease).OnStart(() =>
            {
                _psBurstFinale.Emit(1);
                _psBurstFinaleSecondary.Emit(4);
                _psBurstLarge.Emit(10);
            }).OnComplete(() => { _box.DOScale(1f, _starBoxLinesPart2Duration).SetEase(_starBoxLinesPart2Ease);  });            

            // With defaults and delay 0: underlay fades 0 to 0.9 over 0-0.5s, box reaches 0.95 at
            // 0.2s and 1 at 0.4s, star 0.2-0.4s, lines widen over 0-0.4s, title fades in 0.4-0.7s
            // and body 0.6-0.9s.
            _lineTop.rectTransform.DOScaleX(1f, _lineTopScaleDuration).SetDelay(delay + _lineTopScaleDelay).SetEase(_lineTopScaleEase);
            _lineBtm.rectTransform.DOScaleX(1f, _lineBtmScaleDuration).SetDelay(delay + _lineBtmScaleDelay).SetEase(_lineBtmScaleEase);

            _iconStar.rectTransform.DOScale(1, _starDuration).SetDelay(delay + _starDelay).SetEase(_starEase);

            // Each line slides from the edge position set by ResetAnimationLines to y 0, the top
            // line over 1s and the bottom over 1.05s.
            _lineTop.rectTransform.DOAnchorPosY(0f, _lineTopMoveDuration).SetDelay(delay + _lineTopMoveDelay).SetEase(_lineTopMoveEase);
            _lineBtm.rectTransform.DOAnchorPosY(0f, _lineBtmMoveDuration).SetDelay(delay + _lineBtmMoveDelay).SetEase(_lineBtmMoveEase);

            _txtTitle.DOFade(1f, _titleDuration).SetDelay(delay + _titleDelay).SetEase(_titleEase);
            _txtBody.DOFade(1f, _bodyDuration).SetDelay(delay + _bodyDelay).SetEase(_bodyEase);
            base.ShowTween(delay, 0.6F);
        }
        
        protected override void HideTween(float delay, float animDuration = 0.6F)
        {
            // These hide tweens use only the fixed inspector delays, not the delay passed in.
            base.HideTween(delay, animDuration);
            // Offset added to every fade delay below: 0 below max level, so fades start after 1s;
            // -0.8 at max level, so they start after 0.2s.
            float hideDuration = 0f;
            if (SaveManager.saveData.levelRank < _levelSettings.maxLevel)
            {
                // Below max level the star stays visible and shrinks in two stages while the path
                // generator runs and a transition sound plays.
                _pathGenerator.Trigger();

                _iconStar.DOKill();
                _iconStar.transform.DOScale(_starScalePart1, _starScalePart1Duration).SetDelay(_starScalePart1Delay).SetEase(_starScalePart1Ease).OnComplete(() =>
                {
                    _iconStar.transform.DOScale(_starScalePart2, _starScalePart2Duration).SetDelay(_starScalePart2Delay).SetEase(_starScalePart2Ease);
                });
                _audioUIMsg.path = "SFX/PrestigeStarFromCenterToCornerTransition";
                SollaVik.Messenger.Dispatch(_audioUIMsg);
            }
            else
            {
                // At max level no path is triggered; the star fades out with the other elements
                // instead of shrinking.
                hideDuration = -0.8f;
                _iconStar.DOKill();
                _iconStar.DOFade(0f, _starElementsFadeDuration).SetDelay(_starElementsFadeDelay + hideDuration).SetEase(_starElementsFadeEase);
            }            

            // Each element's tweens are killed before its fade so a show tween still running
            // cannot override it.
            _boxBackground.DOKill();
            _boxBackground.DOFade(0f, _boxElementsFadeDuration).SetDelay(_boxElementsFadeDelay + hideDuration).SetEase(_boxElementsFadeEase);

            _lineTop.DOKill();
            _lineTop.DOFade(0f, _boxElementsFadeDuration).SetDelay(_boxElementsFadeDelay + hideDuration).SetEase(_boxElementsFadeEase);
            _lineBtm.DOKill();
            _lineBtm.DOFade(0f, _boxElementsFadeDuration).SetDelay(_boxElementsFadeDelay + hideDuration).SetEase(_boxElementsFadeEase);

            _txtTitle.DOKill();
            _txtTitle.DOFade(0f, _boxElementsFadeDuration).SetDelay(_boxElementsFadeDelay + hideDuration).SetEase(_boxElementsFadeEase);
            _txtBody.DOKill();
            _txtBody.DOFade(0f, _boxElementsFadeDuration).SetDelay(_boxElementsFadeDelay + hideDuration).SetEase(_boxElementsFadeEase);

            _underlay.DOKill();
            _underlay.DOFade(0f, _boxElementsFadeDuration).SetDelay(_boxElementsFadeDelay + hideDuration).SetEase(_boxElementsFadeEase);            
        }

        protected override void OnShowComplete()
        {
            // Base show-complete hook; from here on the close button is accepted.
            _isShowComplete = true;
        }

        protected override void OnHideComplete()
        {
            // Resetting after the base hide completes leaves every element in its start state for
            // the next ShowTween.
            base.OnHideComplete();
            ResetAnimation();
        }
        
        /// <summary>
        /// Returns every element to its start state: underlay and text hidden, star, box background
        /// and lines fully opaque, box and star scaled down. Called at initialise and after every
        /// hide, so the next ShowTween animates from here.
        /// </summary>
        private void ResetAnimation()
        {
            // Stops all show and hide tweens first; otherwise a running tween would overwrite the
            // values assigned below.
            _underlay.DOKill();

            _box.DOKill();
            _iconStar.rectTransform.DOKill();
            _lineTop.DOKill();
            _lineTop.rectTransform.DOKill();
            _lineBtm.DOKill();
            _lineBtm.rectTransform.DOKill();
            _txtTitle.DOKill();
            _txtBody.DOKill();             
            _boxBackground.DOKill();

            var tmpColor = _underlay.color;
            tmpColor.a = 0;
            _underlay.color = tmpColor;
            
            // Scales are assigned directly, e.g. _boxScale 0 collapses the box and _iconStarScale
            // 0.9 leaves the star slightly small.
            _box.localScale = Vector3.one * _boxScale;
            _iconStar.rectTransform.localScale = Vector3.one * _iconStarScale;
            _lineTop.rectTransform.localScale = _lineTopScale;
            _lineBtm.rectTransform.localScale = _lineBtmScale;            

            _iconStar.rectTransform.anchoredPosition = _orgPosStar;

            tmpColor = _iconStar.color;
            tmpColor.a = 1;
            _iconStar.color = tmpColor;

            tmpColor = _boxBackground.color;
            tmpColor.a = 1;
            _boxBackground.color = tmpColor;

            tmpColor = _lineTop.color;
            tmpColor.a = 1;
            _lineTop.color = tmpColor;

            tmpColor = _lineBtm.color;
            tmpColor.a = 1;
            _lineBtm.color = tmpColor;

            tmpColor = _txtTitle.color;
            tmpColor.a = 0;
            _txtTitle.color = tmpColor;

            tmpColor = _txtBody.color;
            tmpColor.a = 0;
            _txtBody.color = tmpColor;

            // Reactivates and shows the blip button, undoing the Hide called from Show.
            _blipButton.gameObject.SetActive(true);
            _blipButton.Show();
            ResetAnimationLines();
        }

        private void ResetAnimationLines()
        {
            // Puts the top line at the bottom edge of the box and the bottom line at the top edge,
            // so during the show they cross to the centre. For a 400-high box and 10-high lines:
            // top y = -200 + 5 = -195, bottom y = 200 - 5 = 195.
            _lineTop.rectTransform.anchoredPosition = new Vector2(_lineTop.rectTransform.anchoredPosition.x, -_box.sizeDelta.y / 2 + _lineTop.rectTransform.sizeDelta.y / 2);
            _lineBtm.rectTransform.anchoredPosition = new Vector2(_lineTop.rectTransform.anchoredPosition.x, _box.sizeDelta.y / 2 - _lineBtm.rectTransform.sizeDelta.y / 2);
        }

        protected override void OnClickClose(BasicButton baseBtn)
        {
            // Clicks are dropped until the show completes, so a hide cannot start while show
            // tweens are still running.
            if (!_isShowComplete) return;
            base.OnClickClose(baseBtn);
        }
    }
}
