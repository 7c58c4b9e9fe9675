/*
 * Runs a panel whose visibility is its canvas being enabled together with its canvas group alpha.
 * Initialise has to run first, because it sets the starting state and collects the child buttons.
 * Show and Hide set the showing flag at once, send a start message and fade the alpha, and the
 * fade's completion sends the complete message. ShowForced and HideForced skip the fade and send
 * both messages together.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

using SollaVik.UI.Buttons;

namespace SollaVik.UI
{
    /// <summary>
    /// A panel that UIController shows and hides. Show and hide send their start and complete
    /// messages, so the controller can keep its stack and history.
    /// </summary>
    public class BasePanel : MonoBehaviour
    {
        [SerializeField] protected Canvas _canvas;
        [SerializeField] protected CanvasGroup _canvasGrp;
        [SerializeField] protected BasicButton _btnClose;

        [SerializeField] private bool _isShowingAtStart;
        [SerializeField] private bool _isPersistent;
        [SerializeField] private bool _isHidingOtherPanels = true;
        [SerializeField] private bool _isUsingDefaultCanvasAnimation = true;
        [SerializeField] private float _animDuration = .6f;

        /// <summary>
        /// This is protected so that subclass overrides of Initialise can return early with the
        /// same flag.
        /// </summary>
        protected bool _isInitialised;
        private bool _isShowing;
        /// <summary>
        /// The array stays empty until Initialise, so ToggleButtons does nothing before then.
        /// </summary>
        private BasicButton[] _buttons = new BasicButton[0];

        /////////////////////////////////////////////////////////////////////////////////////////
        #region ACCESSORS
        public bool isShowing { get { return _isShowing; } }
        public bool isShowingAtStart { get { return _isShowingAtStart; } }
        public bool isPersistent { get { return _isPersistent; } }
        public bool isHidingOtherPanels { get { return _isHidingOtherPanels; } }
        public bool isUsingDefaultCanvasAnimation { get { return _isUsingDefaultCanvasAnimation; } }
        #endregion // ACCESSORS
        /////////////////////////////////////////////////////////////////////////////////////////
        #region PUBLIC_METHODS

        public virtual void Initialise()
        {
            if (_isInitialised)
                return;

            _isInitialised = true;
            _isShowing = _isShowingAtStart;
            _canvas.enabled = _isShowing;
            _canvasGrp.alpha = _isShowing ? 1f : 0f;
            // Passing true also collects buttons on inactive children, so ToggleButtons reaches
            // buttons that are hidden at this point.
            _buttons = GetComponentsInChildren<BasicButton>(true);

            if (_btnClose != null)
                _btnClose.OnClick += OnClickClose;
        }

        public virtual void Show(float delay = 0f)
        {
            // The flag changes before the fade, so isShowing reports the target state while the
            // alpha is still moving.
            _isShowing = true;
            // The canvas is turned on before the fade so the fade can be seen. Hide leaves it on
            // until OnHideComplete.
            _canvas.enabled = true;
            Messenger.Dispatch(new UIMessages.NShowPanelStart { panel = this });
            OnShowStart();
            ShowTween(delay, _animDuration);
        }

        public virtual void Hide(float delay = 0f)
        {
            _isShowing = false;
            Messenger.Dispatch(new UIMessages.NHidePanelStart { panel = this });
            OnHideStart();
            HideTween(delay, _animDuration);
        }

        public void ShowForced()
        {
            // Killing without completing stops a running fade without its OnComplete, so a panel
            // shown this way gets no late hide-complete that would disable its canvas.
            _canvasGrp.DOKill();
            _isShowing = true;
            _canvas.enabled = true;
            _canvasGrp.alpha = 1f;
            Messenger.Dispatch(new UIMessages.NShowPanelStart { panel = this });
            Messenger.Dispatch(new UIMessages.NShowPanelComplete { panel = this });
        }

        public void HideForced()
        {
            _canvasGrp.DOKill();
            _isShowing = false;
            _canvas.enabled = false;
            _canvasGrp.alpha = 0f;
            Messenger.Dispatch(new UIMessages.NHidePanelStart { panel = this });
            Messenger.Dispatch(new UIMessages.NHidePanelComplete { panel = this });
        }

        /// <summary>
        /// Only the flag changes; the canvas and the alpha stay as they are.
        /// </summary>
        public void OverrideIsShowing(bool isShowing)
        {
            _isShowing = isShowing;
        }

        public void ToggleButtons(bool isEnabled)
        {
            for (int i = 0; i < _buttons.Length; ++i)
            {
                _buttons[i].SetEnabled(isEnabled);
            }
        }

        #endregion // PUBLIC_METHODS
        /////////////////////////////////////////////////////////////////////////////////////////
        #region VIRTUAL METHODS

        /// <summary>
        /// Without the default canvas animation the panel's own animation must call
        /// OnShowComplete.
        /// </summary>
        protected virtual void ShowTween(float delay, float animDuration = .6f)
        {
            // Without the default animation the alpha is not touched here, and no complete message
            // is sent unless a subclass calls OnShowComplete.
            if (!_isUsingDefaultCanvasAnimation)
                return;

            // An interrupted hide fade is killed here without completing. Otherwise its
            // OnHideComplete would disable the canvas halfway through the show.
            _canvasGrp.DOKill();
            // The fade starts from the current alpha. For example, a hide interrupted at 0.4 goes
            // from 0.4 to 1 over the full duration.
            _canvasGrp.DOFade(1f, animDuration).SetDelay(delay).OnComplete(OnShowComplete);
        }

        protected virtual void HideTween(float delay, float animDuration = .6f)
        {
            if (!_isUsingDefaultCanvasAnimation)
            {
                // The hide still completes without the default animation, after the delay alone
                // with no duration added.
                StartCoroutine(HideAfterDelay(delay));
                return;
            }

            _canvasGrp.DOKill();
            _canvasGrp.DOFade(0f, animDuration).SetDelay(delay).OnComplete(OnHideComplete);
        }

        protected virtual void OnShowStart() { }

        protected virtual void OnShowComplete()
        {
            Messenger.Dispatch(new UIMessages.NShowPanelComplete { panel = this });
        }

        protected virtual void OnHideStart() { }

        protected virtual void OnHideComplete()
        {
            // The canvas is disabled only here, after the fade has finished, so the fade out stays
            // visible.
            _canvas.enabled = false;
            Messenger.Dispatch(new UIMessages.NHidePanelComplete { panel = this });
        }

        protected virtual void OnClickClose(BasicButton btn)
        {
            // The close button hides the panel with no delay.
            Hide();
        }

        #endregion // VIRTUAL METHODS

        private IEnumerator HideAfterDelay(float delay)
        {
            // Only the delay is waited for, not _animDuration.
            yield return new WaitForSeconds(delay);
            OnHideComplete();
        }
    }
}
