/*
 * Builds a random waypoint path and broadcasts it as a particle-trigger message. TriggerParticle
 * stores the callback through Trigger, generates the path, then fills the one static message,
 * which every instance shares, with path, delay and callback before dispatching it.
 */
using DG.Tweening;
using SollaVik;
using Obvaria.BlipBlop.Managers;
using System;
using UnityEngine;

namespace Obvaria.BlipBlop.BlipParticles
{
    public class BlipPathGenerator : PathGenerator
    {
        public BlipPathGenerator() : base() { }
        private static CTriggerParticle _triggerParticle = new CTriggerParticle();

        public void TriggerParticle(float delay=0f, Action callback=null)
        {
            base.Trigger(callback);
            DOTweenPath pathPreview = base.GeneratePath();

            _triggerParticle.path = pathPreview;
            _triggerParticle.delay = delay;
            _triggerParticle.callback = _callback;
            Messenger.Dispatch(_triggerParticle);
        }
    }
}
