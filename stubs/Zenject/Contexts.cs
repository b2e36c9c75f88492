// Stands in for Zenject's contexts (ProjectContext, SceneContext), installers and the kernel interfaces.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenject
{
    public interface IInitializable { void Initialize(); }
    public interface ITickable { void Tick(); }
    public interface ILateTickable { void LateTick(); }
    public interface ILateDisposable { void LateDispose(); }
    public interface IInstaller { void InstallBindings(); }

    public class MonoInstaller : MonoBehaviour, IInstaller
    {
        [Inject] protected DiContainer Container { get; set; }
        public virtual void InstallBindings() { }
    }

    public class MonoInstaller<TDerived> : MonoInstaller where TDerived : MonoInstaller<TDerived> { }

    public class ScriptableObjectInstaller : ScriptableObject, IInstaller
    {
        [Inject] protected DiContainer Container { get; set; }
        public virtual void InstallBindings() { }
    }

    public class ScriptableObjectInstaller<TDerived> : ScriptableObjectInstaller where TDerived : ScriptableObjectInstaller<TDerived> { }

    /// A container with its installers; runs the kernel (initialize, ticks, dispose) of its own bindings.
    public abstract class Context : MonoBehaviour
    {
        public List<MonoInstaller> Installers = new List<MonoInstaller>();
        public List<ScriptableObjectInstaller> ScriptableObjectInstallers = new List<ScriptableObjectInstaller>();
        public DiContainer Container { get; private set; }

        List<ITickable> _tickables = new List<ITickable>();
        List<ILateTickable> _lateTickables = new List<ILateTickable>();
        List<IInitializable> _initializables = new List<IInitializable>();
        List<IDisposable> _disposables = new List<IDisposable>();
        List<ILateDisposable> _lateDisposables = new List<ILateDisposable>();
        bool _disposed;

        public abstract IEnumerable<GameObject> GetRootGameObjects();

        /// Installs (ScriptableObject installers first, as Zenject does), injects the given objects, builds the kernel, resolves NonLazy.
        protected void Install(DiContainer parent, Func<IEnumerable<MonoBehaviour>> toInject)
        {
            Container = new DiContainer(parent, this);
            foreach (var i in ScriptableObjectInstallers.Cast<IInstaller>().Concat(Installers).Where(i => i != null))
            {
                Container.Inject(i);
                i.InstallBindings();
            }
            foreach (var m in toInject()) DiContainer.InjectOnce(Container, m);
            _tickables = Container.ResolveLocal<ITickable>();
            _lateTickables = Container.ResolveLocal<ILateTickable>();
            _initializables = Container.ResolveLocal<IInitializable>();
            _disposables = Container.ResolveLocal<IDisposable>();
            _lateDisposables = Container.ResolveLocal<ILateDisposable>();
            Container.ResolveNonLazy();
        }

        bool _initialized;

        internal void Initialize()
        {
            if (_initialized) return;
            _initialized = true;
            foreach (var i in _initializables) i.Initialize();
        }

        protected virtual void Start() => Initialize();
        /// <summary>
        /// Ticks bindings in the order they were resolved, with no priorities, while Zenject orders
        /// them through its TickableManager's execution-order settings.
        /// </summary>
        protected virtual void Update() { foreach (var t in _tickables) t.Tick(); }
        protected virtual void LateUpdate() { foreach (var t in _lateTickables) t.LateTick(); }

        protected virtual void OnDestroy()
        {
            if (_disposed) return;
            _disposed = true;
            foreach (var d in Enumerable.Reverse(_disposables)) d.Dispose();
            foreach (var d in Enumerable.Reverse(_lateDisposables)) d.LateDispose();
        }
    }

    [DefaultExecutionOrder(-10000)]
    public class ProjectContext : Context
    {
        /// Set by the host: fills the installer lists of the new project context.
        public static Action<ProjectContext> Configure;
        static ProjectContext _instance;

        public static ProjectContext Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Builds an empty GameObject and relies on Configure for its installers, while
                    // Zenject instantiates a ProjectContext prefab from Resources.
                    var go = new GameObject("ProjectContext");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<ProjectContext>();
                    Configure?.Invoke(_instance);
                    _instance.Install(null, () => _instance.GetComponentsInChildren<MonoBehaviour>(true));
                }
                return _instance;
            }
        }

        public override IEnumerable<GameObject> GetRootGameObjects() => new[] { gameObject };
    }

    [DefaultExecutionOrder(-9999)]
    public class SceneContext : Context
    {
        void Awake() => Install(ProjectContext.Instance.Container,
            () => GetRootGameObjects().SelectMany(g => g.GetComponentsInChildren<MonoBehaviour>(true)));

        /// The project's bindings are initialized before the scene's.
        protected override void Start()
        {
            ProjectContext.Instance.Initialize();
            Initialize();
        }

        /// The loaded scene's root objects, inactive ones too, not those kept by DontDestroyOnLoad (the engine's flag).
        public override IEnumerable<GameObject> GetRootGameObjects() =>
            FindObjectsOfType<GameObject>(true).Where(g => g.transform.parent == null && !g._dontDestroy);
    }
}
