/*
 * Plays pooled particles along DOTween paths on request. Any code can dispatch a CTriggerParticle
 * message, and the manager, listening from Awake, takes a particle from a pool of 150. It animates
 * the particle along the given path with the message's extra delay, returns it to the pool on
 * completion and then runs the message's callback.
 */
using System;
using DG.Tweening;
using SollaVik;
using Obvaria.BlipBlop.Data.ScriptableObjects;
using Obvaria.BlipBlop.UI;
using Sirenix.OdinInspector;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Obvaria.BlipBlop.Managers
{
    /// <summary>
    /// Carries the path to follow, an extra delay added to the path's own, and an optional callback
    /// run after the particle finishes.
    /// </summary>
    public class CTriggerParticle : iMessage
    {
        public DOTweenPath path;
        public float delay;
        public Action callback;
    }
    
    public class BlipParticleManager : MonoBehaviour
    {
        [SerializeField] 
        private BlipParticle _particlePrefab;

        private Transform _storageVault;
        private Transform _blipButton;
        private Transform _blopCounter;
        private Transform _autoBlip;


        private ObjectPool<BlipParticle> _particlePool;

        private void Awake()
        {
            DOTween.SetTweensCapacity(500, 50);
            _particlePool = new ObjectPool<BlipParticle>(transform, _particlePrefab, 150, true);
            _particlePool.Fill();
            Messenger.AddListener<CTriggerParticle>(OnTriggerParticle);
        }

        [Button(ButtonSizes.Medium, ButtonStyle.FoldoutButton)]
        void TriggerParticle(DOTweenPath sourcePath, float delay, Action callback = null)
        {
            // If the pool hands out no particle, nothing is animated and the callback is never
            // run.
            if(_particlePool.Spawn(out var particle))
            {
                particle.transform.position = sourcePath.wps[0];
                // Stays hidden until OnStart fires after the delay, so a waiting particle is not
                // seen sitting at the start point.
                particle.meshRenderer.enabled = false;
            
            
                // Auto-kill is off, so a finished tween stays attached to the transform; the
                // DOKill below clears it before a reused particle starts a new path.
                TweenParams tParams = new TweenParams()
                    .SetLoops(sourcePath.loops, sourcePath.loopType)
                    .SetAutoKill(false);
                // A custom ease uses the path's curve, and any other ease type is passed through
                // as it is.
                if (sourcePath.easeType == Ease.INTERNAL_Custom)
                    tParams.SetEase(sourcePath.easeCurve);
                else
                    tParams.SetEase(sourcePath.easeType);
                tParams.SetDelay(sourcePath.delay + delay);
            
                particle.transform.DOKill();
            
                particle.transform
                    .DOPath(sourcePath.wps.ToArray(), sourcePath.duration, sourcePath.pathType, sourcePath.pathMode,
                        sourcePath.pathResolution)
                    .SetAs(tParams)
                    .OnStart(() => { particle.meshRenderer.enabled = true; })
                    .OnComplete(()=>
                    {
                        // The particle goes back to the pool before the callback runs.
                        OnTweenParticleComplete(particle);
                        if (callback != null)
                        {
                            callback();
                        }
                    });
            }
        }

        void OnTweenParticleComplete(BlipParticle particle)
        {
            _particlePool.Despawn(particle);
        }

        void OnTriggerParticle(CTriggerParticle msg)
        {
            TriggerParticle(msg.path,msg.delay,msg.callback);
        }
    }
}
