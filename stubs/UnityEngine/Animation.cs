// Stand-in for the engine's animation, particles and renderers (UnityEngine): an Animator keeps its
// parameters and the state last played (the last trigger is read back through LastTrigger, stand-in API),
// renderers only hold `enabled`. Nothing is drawn or emitted.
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
        AnimatorStateInfo _state;

        /// <summary>The trigger set last (stand-in API).</summary>
        public string LastTrigger { get; private set; }

        public void SetTrigger(string name) => LastTrigger = name;

        public void SetBool(string name, bool value) => _bools[name] = value;
        public bool GetBool(string name) => _bools.TryGetValue(name, out bool v) && v;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => _state;

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) =>
            _state = new AnimatorStateInfo { fullPathHash = stateNameHash, normalizedTime = normalizedTime };
    }

    public class ParticleSystem : Component
    {
        public void Emit(int count) { }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MeshRenderer : Renderer { }
}
