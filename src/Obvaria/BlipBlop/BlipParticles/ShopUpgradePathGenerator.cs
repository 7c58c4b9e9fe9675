/*
 * Moves the animator's transform along a path from GeneratePath, using the path's loops, ease and
 * delay. It fires the FireShopTumbler animator trigger as the movement begins and invokes the
 * inherited _callback on completion.
 */
using DG.Tweening;
using Obvaria.BlipBlop.Controllers;
using Obvaria.BlipBlop.Data;
using Sirenix.OdinInspector;
using System;
using TMPro;
using UnityEngine;

using SollaVik;

namespace Obvaria.BlipBlop.BlipParticles {
    public class ShopUpgradePathGenerator : PathGenerator {

        [SerializeField] private Animator _animator;

        [Button(ButtonStyle.FoldoutButton)]
        public override void Trigger(Action callback = null) {
            base.Trigger(callback);

            DOTweenPath p = GeneratePath();

            _animator.transform.position = p.wps[0];

            // SetAutoKill(false) keeps the tween alive after it completes; the DOKill call on the
            // transform removes it before the next run.
            TweenParams t = new TweenParams()
                .SetLoops(p.loops, p.loopType)
                .SetAutoKill(false);
            if (p.easeType == Ease.INTERNAL_Custom) {
                t.SetEase(p.easeCurve);
            } else {
                t.SetEase(p.easeType);
            }
            t.SetDelay(p.delay);
            _animator.transform.DOKill(false);
            _animator.transform
                .DOPath(p.wps.ToArray(), p.duration, p.pathType, p.pathMode, p.pathResolution)
                .SetAs(t)
                .OnStart(OnTweenParticleStart)
                .OnComplete(OnTweenParticleComplete);
        }

        /// <summary>
        /// DOTween calls OnStart after any delay has passed, so the trigger fires when the object
        /// starts moving rather than when Trigger is called.
        /// </summary>
        private void OnTweenParticleStart() {
            _animator.SetTrigger("FireShopTumbler");
        }

        private void OnTweenParticleComplete() {
            if(_callback != null) {
                _callback.Invoke();
            }
        }
    }
}
