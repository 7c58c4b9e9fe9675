/*
 * Flies a star icon along a path returned by GeneratePath. The tween takes the path's loops, ease
 * and delay. When the tween completes, it invokes the _callback inherited from PathGenerator.
 */
using DG.Tweening;
using Obvaria.BlipBlop.Controllers;
using Obvaria.BlipBlop.Data;
using Sirenix.OdinInspector;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using SollaVik;

namespace Obvaria.BlipBlop.BlipParticles {
    public class RankPathGenerator : PathGenerator {

        [SerializeField] private Image _starIcon;

        [Button(ButtonStyle.FoldoutButton)]
        public override void Trigger(Action callback = null) {
            base.Trigger(callback);

            DOTweenPath p = GeneratePath();

            _starIcon.transform.position = p.wps[0];
            
            TweenParams t = new TweenParams()
                .SetLoops(p.loops, p.loopType)
                .SetAutoKill(false);
            // An INTERNAL_Custom ease means the path uses its own animation curve, so the curve is
            // passed instead of the ease enum.
            if (p.easeType == Ease.INTERNAL_Custom) {
                t.SetEase(p.easeCurve);
            } else {
                t.SetEase(p.easeType);
            }
            t.SetDelay(p.delay);
            // DOKill(false) stops any earlier tween on the icon without snapping it to its end, so
            // triggering again restarts from the first waypoint.
            _starIcon.transform.DOKill(false);
            _starIcon.transform
                .DOPath(p.wps.ToArray(), p.duration, p.pathType, p.pathMode, p.pathResolution)
                .SetAs(t)
                .OnStart(OnTweenParticleStart)
                .OnComplete(OnTweenParticleComplete);
        }

        private void OnTweenParticleStart() {

        }

        private void OnTweenParticleComplete() {
            if(_callback != null) {
                _callback.Invoke();
            }
        }
    }
}
