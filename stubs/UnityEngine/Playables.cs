// Stand-in for the engine's timeline player (UnityEngine.Playables): a PlayableDirector has no
// tracks; Play runs it from `time` for its `duration` in scaled frame time, then it stops, `time`
// returns to 0 and `stopped` is raised. Stop ends a running one at once the same way; on an idle
// director it does nothing. Disabling it ends it without raising `stopped`. Play while playing changes nothing.
using System;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    public class PlayableDirector : Behaviour
    {
        /// Set by the scene (the engine reads it from the timeline asset).
        public double duration { get; set; }
        public double time { get; set; }
        public PlayState state { get; private set; }

        public event Action<PlayableDirector> stopped;

        public void Play() => state = PlayState.Playing;

        public void Stop()
        {
            if (state != PlayState.Playing) return;
            state = PlayState.Paused;
            time = 0;
            stopped?.Invoke(this);
        }

        void Update()
        {
            if (state != PlayState.Playing) return;
            time += Time.deltaTime;
            if (time >= duration) Stop();
        }

        void OnDisable()
        {
            state = PlayState.Paused;
            time = 0;
        }
    }
}
