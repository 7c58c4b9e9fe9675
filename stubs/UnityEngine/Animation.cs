// Stand-in for the engine's animation, particles and renderers (UnityEngine): an Animator keeps its
// parameters and the state last played (read back through IsTriggerSet/LastTrigger, stand-in API),
// ParticleSystem.Emit counts into `emitted`, renderers only hold `enabled`. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
        public float normalizedTime { get; internal set; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        readonly HashSet<string> _triggers = new HashSet<string>();
        AnimatorStateInfo _state;

        /// <summary>The trigger set last (stand-in API).</summary>
        public string LastTrigger { get; private set; }

        /// <summary>Set and not reset; no state machine consumes triggers here (stand-in API).</summary>
        public bool IsTriggerSet(string name) => _triggers.Contains(name);

        public void SetTrigger(string name)
        {
            _triggers.Add(name);
            LastTrigger = name;
        }

        public void SetBool(string name, bool value) => _bools[name] = value;
        public bool GetBool(string name) => _bools.TryGetValue(name, out bool v) && v;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => _state;

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) =>
            _state = new AnimatorStateInfo { fullPathHash = stateNameHash, normalizedTime = normalizedTime };
    }

    public class ParticleSystem : Component
    {
        /// <summary>Particles emitted so far (stand-in API).</summary>
        public int emitted;

        public void Emit(int count) => emitted += count;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MeshRenderer : Renderer { }
}
