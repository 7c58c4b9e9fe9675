/*
 * Panel base that shows and hides a list of world-space UI elements together with the panel. The
 * elements are switched off on the first Initialise and told to Show when the panel starts
 * showing. They are told to Hide when it starts hiding and are switched off again once hiding
 * completes.
 */
using System.Collections.Generic;
using DG.Tweening;
using SollaVik.Audio;
using SollaVik.UI;
using Obvaria.BlipBlop.Data;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using SollaVik;
using Obvaria.BlipBlop.Managers;
using Obvaria.BlipBlop.Data.ScriptableObjects;

namespace Obvaria.BlipBlop.UI
{
    public class BlipBasePanel : BasePanel
    {
        [SerializeField]
        private List<WorldUI> _worldElements;

        [SerializeField]
        private float _showAnimDuration = 1f;

        [SerializeField]
        private float _hideAnimDuration = 1f;

        public override void Initialise()
        {
            // Returns at once if already initialised, so the elements are switched off only on the
            // first call.
            if (_isInitialised) return;


            base.Initialise();
            for (int i = 0, l = _worldElements.Count; i < l; i++)
            {
                _worldElements[i].gameObject.SetActive(false);
            }
        }

        public override void Show(float delay = 0)
        {
            base.Show(delay);
        }

        /// <summary>
        /// The passed duration is ignored and the inspector duration is used instead; hiding works
        /// the same way.
        /// </summary>
        protected override void ShowTween(float delay, float animDuration = .6f)
        {
            base.ShowTween(delay, _showAnimDuration);
        }

        protected override void HideTween(float delay, float animDuration = .6f)
        {
            base.HideTween(delay, _hideAnimDuration);
        }
        

        protected override void OnShowStart()
        {
            base.OnShowStart();

            for (int i = 0, l = _worldElements.Count; i < l; i++)
            {
                _worldElements[i].Show();
            }
        }

        protected override void OnShowComplete()
        {
            base.OnShowComplete();
        }

        protected override void OnHideStart()
        {
            base.OnHideStart();

            for (int i = 0, l = _worldElements.Count; i < l; i++)
            {
                _worldElements[i].Hide();
            }
        }

        protected override void OnHideComplete()
        {
            base.OnHideComplete();

            for (int i = 0, l = _worldElements.Count; i < l; i++)
            {
                _worldElements[i].gameObject.SetActive(false);
            }
        }
    }
}
