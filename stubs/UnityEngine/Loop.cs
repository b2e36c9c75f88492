// Stands in for Unity's player loop: the frame (EngineLoop), Time, coroutines and their yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> _objects = new List<GameObject>();
        internal static readonly List<Object> _destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<Component> _deferred = new List<Component>();
        internal static int _defer, _buildingAsset;
        static bool _inFrame;

        public static void Frame(float seconds)
        {
            _inFrame = true;
            try
            {
                // Time has no timeScale in this stub, so scaled and unscaled delta time are both
                // the given seconds.
                Time.deltaTime = Time.unscaledDeltaTime = seconds;
                Flush();
                var all = Behaviours();
                Start(all);
                foreach (var b in all) if (Runs(b) && b._started) Messages.Send(b, "Update");
                RunCoroutines(Coroutine.When.Frame);
                Animator.Events();
                foreach (var b in Behaviours()) if (Runs(b) && b._started) Messages.Send(b, "LateUpdate");
                // FixedUpdate and the WaitForFixedUpdate coroutines run once per frame, after
                // LateUpdate. Unity steps them on a fixed timestep, zero or more times per frame,
                // before Update.
                foreach (var b in Behaviours()) if (Runs(b) && b._started) Messages.Send(b, "FixedUpdate");
                RunCoroutines(Coroutine.When.Fixed);
                Start(Behaviours()); // what this frame made starts before its first trigger message, as in Unity
                Physics.Triggers();
                RunCoroutines(Coroutine.When.EndOfFrame);
                DestroyQueued();
                SceneManager.RunPending();
            }
            finally { _inFrame = false; }
            Time.frameCount++;
            Time.time += seconds;
            // realtimeSinceStartup advances by the frame's seconds, not by wall-clock time as in
            // Unity, so WaitForSecondsRealtime waits on frame time.
            Time.realtimeSinceStartup += seconds;
        }

        /// Quits the app (OnApplicationQuit), destroys every object and forgets scenes, time, cached assets and prefs.
        public static void Reset()
        {
            foreach (var b in Behaviours()) if (b._awoken) Messages.Send(b, "OnApplicationQuit");
            foreach (var go in _objects.ToArray()) if (go.transform.parent == null) Kill(go);
            _objects.Clear();
            _destroyQueue.Clear();
            _coroutines.Clear();
            _deferred.Clear();
            _defer = _buildingAsset = 0;
            Time.ResetAll();
            SceneManager.ResetAll();
            Resources.ResetAll();
            PlayerPrefs.ResetAll();
            Physics.ResetAll();
        }

        internal static bool InFrame => _inFrame;

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in _objects.ToArray())
                foreach (var c in go._components)
                    if (c is MonoBehaviour b) list.Add(b);
            return list;
        }

        static void Start(List<MonoBehaviour> all)
        {
            foreach (var b in all)
                if (Runs(b) && !b._started)
                {
                    b._started = true;
                    Messages.Send(b, "Start");
                }
        }

        static bool Runs(MonoBehaviour b) => Object.Alive(b) && b._awoken && b.enabled && b.gameObject.activeInHierarchy;

        static void RunCoroutines(Coroutine.When when)
        {
            foreach (var c in _coroutines.ToArray())
                if (!c._done && c.Ready(when)) c.Step();
            _coroutines.RemoveAll(c => c._done);
        }


        // ---- lifecycle ----

        /// Holds back Awake/OnEnable of components added while `build` runs, then runs them in execution order.
        internal static void Deferred(Action build)
        {
            _defer++;
            try { build(); }
            finally { _defer--; }
            if (_defer == 0) Flush();
        }

        internal static void Flush()
        {
            while (_deferred.Count > 0 && _defer == 0)
            {
                var list = _deferred.Select((c, i) => (c, i)).OrderBy(p => Order(p.c)).ThenBy(p => p.i).Select(p => p.c).ToList();
                _deferred.Clear();
                foreach (var c in list) Wake(c);
            }
        }

        static int Order(Component c) => c.GetType().GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;

        internal static void Added(Component c)
        {
            if (!c.gameObject.activeInHierarchy) return;
            if (_defer > 0) _deferred.Add(c);
            else Wake(c);
        }

        static void Wake(Component c)
        {
            if (!Object.Alive(c) || !c.gameObject.activeInHierarchy || !c.gameObject._inScene) return;
            if (!c._awoken)
            {
                c._awoken = true;
                Messages.Send(c, "Awake");
                if (!Object.Alive(c) || !c.gameObject.activeInHierarchy) return;
            }
            if (c.Enabled) Enable(c);
        }

        internal static void Enable(Component c)
        {
            if (c._enabledCalled) return;
            c._enabledCalled = true;
            Messages.Send(c, "OnEnable");
        }

        internal static void Disable(Component c)
        {
            if (!c._enabledCalled) return;
            c._enabledCalled = false;
            Messages.Send(c, "OnDisable");
        }

        internal static void Activate(GameObject go)
        {
            var list = new List<Component>();
            Collect(go, list, true);
            if (_defer > 0) _deferred.AddRange(list);
            else foreach (var c in list) Wake(c);
        }

        internal static void Deactivate(GameObject go)
        {
            var list = new List<Component>();
            Collect(go, list, true);
            foreach (var c in list)
            {
                Disable(c);
                if (c is MonoBehaviour b) foreach (var co in b._coroutines.ToArray()) co.Stop();
            }
        }

        // components of go and of its children that are (de)activated with it
        static void Collect(GameObject go, List<Component> list, bool root)
        {
            if (!go._activeSelf && !root) return;
            list.AddRange(go._components.Where(Object.Alive));
            foreach (var t in go.transform._children.ToArray()) Collect(t.gameObject, list, false);
        }

        static void DestroyQueued()
        {
            while (_destroyQueue.Count > 0)
            {
                var list = _destroyQueue.ToArray();
                _destroyQueue.Clear();
                foreach (var o in list) Kill(o);
            }
        }

        /// Destroys an object now: OnDisable/OnDestroy, out of the hierarchy, == null from then on.
        internal static void Kill(Object o)
        {
            if (!Object.Alive(o)) return;
            if (o is GameObject go)
            {
                foreach (var t in go.transform._children.ToArray()) Kill(t.gameObject);
                foreach (var c in go._components.ToArray()) KillComponent(c);
                go.transform._parent?._children.Remove(go.transform);
                go.transform._parent = null;
                _objects.Remove(go);
            }
            else if (o is Transform t) { Kill(t.gameObject); return; }
            else if (o is Component c)
            {
                KillComponent(c);
                c.gameObject._components.Remove(c);
                return;
            }
            else if (o is ScriptableObject so) Messages.Send(so, "OnDestroy");
            o._destroyed = true;
        }

        static void KillComponent(Component c)
        {
            if (!Object.Alive(c)) return;
            Disable(c);
            if (c is MonoBehaviour b) foreach (var co in b._coroutines.ToArray()) co.Stop();
            if (c._awoken) Messages.Send(c, "OnDestroy");
            c._destroyed = true;
        }

        /// Destroys the scene's objects (all when everything is true, else those not kept by DontDestroyOnLoad).
        internal static void Unload(bool everything)
        {
            foreach (var go in _objects.ToArray())
                if (Object.Alive(go) && go.transform.parent == null && (everything || !go._dontDestroy)) Kill(go);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        internal static int frameCount;

        internal static void ResetAll()
        {
            time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0;
            frameCount = 0;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    // a nested routine that keeps yielding until the real time has passed
    public sealed class WaitForSecondsRealtime : IEnumerator
    {
        readonly float _until;
        public WaitForSecondsRealtime(float time) { _until = Time.realtimeSinceStartup + time; }
        public object Current => null;
        public bool MoveNext() => Time.realtimeSinceStartup < _until;
        public void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum When { Frame, Fixed, EndOfFrame }
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        readonly MonoBehaviour _owner;
        internal bool _done;
        When _when;
        int _frame;
        float _until;
        Coroutine _waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _stack.Push(routine);
        }

        internal bool Ready(When when)
        {
            if (!Object.Alive(_owner)) { Stop(); return false; }
            if (when != _when) return false;
            if (_waitFor != null) return _waitFor._done;
            return Time.frameCount >= _frame && Time.time >= _until;
        }

        internal void Stop()
        {
            _done = true;
            _owner?._coroutines.Remove(this);
        }

        /// Runs the routine to its next yield and records what it waits for.
        internal void Step()
        {
            _waitFor = null;
            _until = float.NegativeInfinity;
            _when = When.Frame;
            _frame = Time.frameCount + 1;
            while (!_done)
            {
                var top = _stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (_done) return;
                if (!more)
                {
                    _stack.Pop();
                    if (_stack.Count == 0) { Stop(); return; }
                    continue;
                }
                switch (top.Current)
                {
                    case WaitForSeconds w: _until = Time.time + w._seconds; _frame = Time.frameCount; if (w._seconds <= 0) _frame++; return;
                    case WaitForEndOfFrame _: _when = When.EndOfFrame; _frame = Time.frameCount; return;
                    case WaitForFixedUpdate _: _when = When.Fixed; _frame = Time.frameCount; return;
                    case Coroutine c: if (!c._done) { _waitFor = c; _frame = 0; } return;
                    case IEnumerator e: _stack.Push(e); continue;
                    default: return;
                }
            }
        }
    }
}
