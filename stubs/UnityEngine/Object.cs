// Stands in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int _nextId;
        internal int _id = ++_nextId;
        internal bool _destroyed, _destroyQueued;
        string _name;

        public string name
        {
            get => this is Component c && c._gameObject != null ? c._gameObject.name : _name ?? "";
            set { if (this is Component c && c._gameObject != null) c._gameObject.name = value; else _name = value; }
        }
        public int GetInstanceID() => _id;
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);
        public override int GetHashCode() => _id;
        internal Object ShallowCopy()
        {
            var o = (Object)MemberwiseClone();
            o._id = ++_nextId;
            return o;
        }

        internal static bool Alive(Object o) => !ReferenceEquals(o, null) && !o._destroyed;
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);

        public static void Destroy(Object obj)
        {
            if (!Alive(obj) || obj._destroyQueued) return;
            obj._destroyQueued = true;
            EngineLoop._destroyQueue.Add(obj);
        }

        /// <summary>
        /// For an object that is not a root, this marks the root of its hierarchy, unlike Unity,
        /// which only accepts root GameObjects or their components and logs a warning for any other
        /// object.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target is Component c ? c.gameObject : target as GameObject;
            if (go != null) go.transform.root.gameObject._dontDestroy = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Instantiate(original, parent, worldPositionStays);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        /// Scene objects (not prefabs) of type T: GameObjects and components, those of inactive objects only when asked.
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            var list = new List<T>();
            foreach (var go in EngineLoop._objects.ToArray())
            {
                if (!Alive(go) || !(includeInactive || go.activeInHierarchy)) continue;
                if (go is T g) list.Add(g);
                list.AddRange(go._components.Where(Alive).OfType<T>());
            }
            return list.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true, _inScene, _dontDestroy;
        Transform _transform;
        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws when a tag that is not
        /// defined in the project is assigned.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, EngineLoop._buildingAsset == 0) { }
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            _inScene = inScene;
            _transform = new RectTransform(); // every object's transform is a RectTransform here, so UI code's casts hold on placeholders
            Attach(_transform);
            if (inScene) EngineLoop._objects.Add(this);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy);
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            var parentActive = _transform.parent == null || _transform.parent.gameObject.activeInHierarchy;
            _activeSelf = value;
            if (!parentActive || !_inScene) return;
            if (value) EngineLoop.Activate(this);
            else EngineLoop.Deactivate(this);
        }

        internal void Attach(Component c)
        {
            c._gameObject = this;
            _components.Add(c);
        }

        internal void SwapTransform(Transform t)
        {
            var old = _transform;
            t._localPosition = old._localPosition; t._localRotation = old._localRotation; t._localScale = old._localScale;
            t._children.AddRange(old._children);
            foreach (var ch in t._children) ch._parent = t;
            if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = t;
            t._parent = old._parent;
            t._gameObject = this;
            _components[_components.IndexOf(old)] = t;
            _transform = t;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) => AddComponent(type, null);
        internal Component AddComponent(Type type, Newtonsoft.Json.Linq.JObject data)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(_transform is RectTransform)) SwapTransform(new RectTransform());
                return _transform;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Placeholders.Fill(c, !_inScene, data);
            if (_inScene) EngineLoop.Added(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => _components.FirstOrDefault(c => Alive(c) && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => _components.Where(c => Alive(c) && c is T).Cast<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool inactive, List<T> list)
        {
            if (!inactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (var ch in go._transform._children.ToArray()) Collect(ch.gameObject, inactive, list);
        }
        public T GetComponentInParent<T>()
        {
            for (var t = _transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponents<T>() is var c && c.Length > 0) return c[0];
            return default;
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;
        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;
        public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }
        public bool CompareTag(string t) => _gameObject.tag == t;
        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => _gameObject.GetComponent(type);
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => _gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => _gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();

        // lifecycle state kept by EngineLoop
        internal bool _awoken, _started, _enabledCalled;
        internal virtual bool Enabled => true;
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        internal override bool Enabled => _enabled;
        internal void SetEnabled(bool value) => _enabled = value;
        public bool isActiveAndEnabled => _enabled && _gameObject.activeInHierarchy;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (_awoken && _gameObject.activeInHierarchy && _gameObject._inScene)
                {
                    if (value) EngineLoop.Enable(this);
                    else EngineLoop.Disable(this);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> _coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            _coroutines.Add(c);
            EngineLoop._coroutines.Add(c);
            c.Step();
            return c;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in _coroutines.ToArray()) if (c._stack.Count > 0 && c._stack.Last() == routine) c.Stop();
        }
    }

    public class ScriptableObject : Object { }

    // Finds and calls Unity message methods by reflection.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> _cache = new Dictionary<(Type, string, int), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo Find(Type type, string name, int args)
        {
            if (_cache.TryGetValue((type, name, args), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                m = t.GetMethods(Flags).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethod);
            return _cache[(type, name, args)] = m;
        }

        internal static void Send(Object o, string name, params object[] args)
        {
            var m = Find(o.GetType(), name, args.Length);
            if (m == null) return;
            try
            {
                var r = m.Invoke(o, args);
                if (r is IEnumerator e && o is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
        }
    }
}
