// Stands in for Unity's animation components: Animator and Animation keep their parameters and current state; nothing moves.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> _params = new Dictionary<int, object>();
        AnimatorStateInfo _state;

        // FNV-1a: a stable hash like Unity's (string.GetHashCode changes per process).
        public static int StringToHash(string name)
        {
            unchecked
            {
                var h = (int)2166136261;
                foreach (var c in name) h = (h ^ c) * 16777619;
                return h;
            }
        }

        public void SetBool(string name, bool value) => _params[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => _params[id] = value;
        public void SetFloat(int id, float value) => _params[id] = value;
        public void SetTrigger(string name) => _params[StringToHash(name)] = true;

        public void Play(int stateNameHash, int layer, float normalizedTime) =>
            _state = new AnimatorStateInfo { shortNameHash = stateNameHash, normalizedTime = normalizedTime };
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => _state;
    }

    public struct AnimatorStateInfo
    {
        public int shortNameHash { get; internal set; }
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
    }

    public sealed class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
        string _playing;

        public AnimationState this[string name] =>
            _states.TryGetValue(name, out var s) ? s : _states[name] = new AnimationState { name = name };

        public bool Play(string animation)
        {
            _playing = animation;
            return true;
        }
    }

    public sealed class AnimationState
    {
        public string name;
        public float length;
    }
}
