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
        public void SetTrigger(string name)
        {
            _params[StringToHash(name)] = true;
            foreach (var e in _events) if (e.trigger == name) _pending.Add((Time.time + e.time, this, e.function));
        }

        // The clips' animation events (from data): a trigger plays a clip whose event calls `function` after `time` s
        // on the animated object (a placeholder animator, a child named after its field, animates its parent).
        [SerializeField] AnimatorEvent[] _events = new AnimatorEvent[0];
        static readonly List<(float at, Animator animator, string function)> _pending = new List<(float, Animator, string)>();

        internal static void Events()
        {
            foreach (var p in _pending.FindAll(p => p.at <= Time.time))
            {
                _pending.Remove(p);
                if (!Alive(p.animator)) continue;
                var parent = p.animator.transform.parent;
                foreach (var c in p.animator.GetComponents<MonoBehaviour>()) Messages.Send(c, p.function);
                if (parent != null) foreach (var c in parent.GetComponents<MonoBehaviour>()) Messages.Send(c, p.function);
            }
        }

        public void Play(int stateNameHash, int layer, float normalizedTime) =>
            _state = new AnimatorStateInfo { shortNameHash = stateNameHash, normalizedTime = normalizedTime };
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => _state;
    }

    [System.Serializable]
    public class AnimatorEvent
    {
        public string trigger, function;
        public float time;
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
