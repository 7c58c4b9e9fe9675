/*
 * Ties a panel's camera and loader animation to whether the panel is showing. Initialise sets both
 * to the current showing state. Show starts the animation at once, while the camera turns on only
 * when showing completes. Both turn off when hiding completes.
 */
using DG.Tweening;
using Obvaria.BlipBlop.Managers;
using Obvaria.BlipBlop.UI.Panels;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace SollaVik.UI.Panels
{
    public class PreloaderPanel : BasePanel
    {
        [SerializeField] private Camera _camera;
        [SerializeField] private RawImage _screenshotImage;
        [SerializeField] private Image _fallbackImage;
        [SerializeField] private Animator _loaderAnim;
        
        public override void Initialise()
        {
            // Repeat calls return here, so base setup and the camera and animator states are
            // applied once.
            if( _isInitialised )
                return;

            

            base.Initialise();
            _camera.enabled = isShowing;
            _loaderAnim.enabled = isShowing;
        }
        
        /// <summary>
        /// Show enables the loader animation and stops coroutines, then shows the panel as the
        /// base does.
        /// </summary>
        public override void Show(float delay = 0f)
        {
            _loaderAnim.enabled = true;
            StopAllCoroutines();
            base.Show(delay);
        }

        protected override void OnShowComplete()
        {
            base.OnShowComplete();
            
            _camera.enabled = true;
        }

        protected override void OnHideComplete()
        {
            base.OnHideComplete();
            
            _camera.enabled = false;
            _loaderAnim.enabled = false;
        }
    }
}
