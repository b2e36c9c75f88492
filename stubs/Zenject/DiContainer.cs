// Stands in for Zenject's DiContainer (v5): bindings, their binder chains, resolution and injection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    /// <summary>
    /// Carries only Id, while Zenject's InjectAttribute also has Optional, so here every injected
    /// member must resolve or injection throws.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Parameter)]
    public class InjectAttribute : Attribute
    {
        public object Id { get; set; }
    }

    public interface IFactory<T>
    {
        T Create();
    }

    public class InjectContext
    {
        public DiContainer Container { get; set; }
        public Type MemberType { get; set; }
        public Type ObjectType { get; set; }
        public object ObjectInstance { get; set; }
        public object Identifier { get; set; }
    }

    enum Scope { Transient, Single, Cached }

    class Binding
    {
        public DiContainer Container;
        public Type[] Contracts;
        public Type Concrete;
        public object Id;
        public Func<InjectContext, object> Make;   // null: a new Concrete through its constructor
        public Transform Under;
        public Scope Scope;
        public Func<InjectContext, bool> When;
        public bool Instance;
        object _cached;
        bool _has;

        public bool Matches(InjectContext c) => Contracts.Contains(c.MemberType) && Equals(Id, c.Identifier) && (When == null || When(c));

        public object Get(InjectContext c)
        {
            if (Scope == Scope.Single && Make == null) return Container.Single(Concrete, () => Create(c));
            if (Scope == Scope.Transient && !Instance) return Create(c);
            if (!_has) { _cached = Create(c); _has = true; }
            return _cached;
        }

        object Create(InjectContext c)
        {
            if (Make == null) return Container.Instantiate(Concrete, new object[0]);
            var o = Make(c);
            if (Instance) DiContainer.InjectOnce(Container, o);
            return o;
        }
    }

    /// <summary>
    /// Each method returns this same binder, so calls may come in any order, while Zenject's
    /// binders return narrower types that fix the order of the chain.
    /// </summary>
    public class ConcreteIdBinderGeneric<TContract>
    {
        readonly Binding _b;
        internal ConcreteIdBinderGeneric(Binding b) { _b = b; }

        public ConcreteIdBinderGeneric<TContract> WithId(object id) { _b.Id = id; return this; }
        public ConcreteIdBinderGeneric<TContract> To<TConcrete>() where TConcrete : TContract { _b.Concrete = typeof(TConcrete); return this; }
        public ConcreteIdBinderGeneric<TContract> FromInstance(TContract instance) { _b.Instance = true; return From(c => instance); }
        public ConcreteIdBinderGeneric<TContract> FromMethod(Func<InjectContext, TContract> method) => From(c => method(c));
        public ConcreteIdBinderGeneric<TContract> FromFactory<TFactory>() where TFactory : IFactory<TContract> =>
            From(c => ((TFactory)_b.Container.Instantiate(typeof(TFactory), new object[0])).Create());

        public ConcreteIdBinderGeneric<TContract> FromComponentInHierarchy() => From(c =>
            _b.Container.Context.GetRootGameObjects().SelectMany(g => g.GetComponentsInChildren<Component>(true))
                .FirstOrDefault(x => _b.Concrete.IsInstanceOfType(x))
            ?? throw new InvalidOperationException("No " + _b.Concrete.Name + " in the scene's hierarchy (FromComponentInHierarchy)"));

        public ConcreteIdBinderGeneric<TContract> FromComponentInNewPrefab(Object prefab) => From(c =>
            _b.Container.InstantiatePrefab(prefab, _b.Under).GetComponentsInChildren<Component>(true).FirstOrDefault(x => _b.Concrete.IsInstanceOfType(x))
            ?? throw new InvalidOperationException("Prefab " + prefab?.name + " has no " + _b.Concrete.Name));

        public ConcreteIdBinderGeneric<TContract> FromNewComponentOnNewGameObject() => From(c =>
        {
            var go = new GameObject(_b.Concrete.Name);
            go.SetActive(false);
            go.transform.SetParent(_b.Under ?? _b.Container.DefaultParent, false);
            var comp = go.AddComponent(_b.Concrete);
            _b.Container.Inject(comp);
            go.SetActive(true);
            return comp;
        });

        public ConcreteIdBinderGeneric<TContract> UnderTransform(Transform parent) { _b.Under = parent; return this; }
        public ConcreteIdBinderGeneric<TContract> WhenInjectedInto<T>() { _b.When = c => c.ObjectType != null && typeof(T).IsAssignableFrom(c.ObjectType); return this; }
        public ConcreteIdBinderGeneric<TContract> AsSingle() { _b.Scope = Scope.Single; return this; }
        public ConcreteIdBinderGeneric<TContract> AsCached() { _b.Scope = Scope.Cached; return this; }
        public ConcreteIdBinderGeneric<TContract> AsTransient() { _b.Scope = Scope.Transient; return this; }
        public ConcreteIdBinderGeneric<TContract> NonLazy() { _b.Container.NonLazyBindings.Add(_b); return this; }

        ConcreteIdBinderGeneric<TContract> From(Func<InjectContext, object> make) { _b.Make = make; return this; }
    }

    public class DiContainer
    {
        static readonly ConditionalWeakTable<object, object> Injected = new ConditionalWeakTable<object, object>();
        static readonly Dictionary<Type, (MemberInfo[] members, MethodInfo[] methods)> Members = new Dictionary<Type, (MemberInfo[], MethodInfo[])>();
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        readonly List<Binding> _bindings = new List<Binding>();
        readonly Dictionary<Type, object> _singles = new Dictionary<Type, object>();
        internal readonly List<Binding> NonLazyBindings = new List<Binding>();
        internal readonly Context Context;
        public DiContainer Parent { get; }
        internal Transform DefaultParent => Context is ProjectContext ? Context.transform : null;

        public DiContainer(DiContainer parent = null, Context context = null)
        {
            Parent = parent;
            Context = context;
            Injected.AddOrUpdate(this, null);
            BindInstance(this);
        }

        public ConcreteIdBinderGeneric<T> Bind<T>() => Add<T>(new[] { typeof(T) });
        public ConcreteIdBinderGeneric<T> BindInterfacesAndSelfTo<T>() => Add<T>(typeof(T).GetInterfaces().Prepend(typeof(T)).ToArray());
        public ConcreteIdBinderGeneric<T> BindInstance<T>(T instance) => Bind<T>().FromInstance(instance);

        public void DeclareSignal<T>() where T : SignalBase => Bind<T>().AsSingle();

        ConcreteIdBinderGeneric<T> Add<T>(Type[] contracts)
        {
            var b = new Binding { Container = this, Contracts = contracts, Concrete = typeof(T) };
            _bindings.Add(b);
            return new ConcreteIdBinderGeneric<T>(b);
        }

        internal object Single(Type concrete, Func<object> create)
        {
            if (!_singles.TryGetValue(concrete, out var o)) _singles[concrete] = o = create();
            return o;
        }

        public T Resolve<T>() => (T)Resolve(new InjectContext { Container = this, MemberType = typeof(T) });
        public T ResolveId<T>(object id) => (T)Resolve(new InjectContext { Container = this, MemberType = typeof(T), Identifier = id });

        internal object Resolve(InjectContext c)
        {
            var t = c.MemberType;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                var item = new InjectContext { Container = this, MemberType = t.GetGenericArguments()[0], ObjectType = c.ObjectType, ObjectInstance = c.ObjectInstance, Identifier = c.Identifier };
                for (var d = this; d != null; d = d.Parent)
                    foreach (var b in d._bindings.ToArray()) if (b.Matches(item)) list.Add(b.Get(item));
                return list;
            }
            for (var d = this; d != null; d = d.Parent)
            {
                var found = d._bindings.Where(b => b.Matches(c)).ToList();
                if (found.Count > 1) found = found.Where(b => b.When != null).ToList(); // the conditioned one is the more specific
                if (found.Count == 1) return found[0].Get(c);
                if (d._bindings.Any(b => b.Matches(c))) throw new InvalidOperationException("Found multiple matches for " + Describe(c));
            }
            // Throws InvalidOperationException, while Zenject throws ZenjectException, so catch
            // blocks written for Zenject won't catch these.
            throw new InvalidOperationException("Unable to resolve " + Describe(c));
        }

        static string Describe(InjectContext c) => "type '" + c.MemberType + "'" + (c.Identifier != null ? " with id '" + c.Identifier + "'" : "") +
                                                   " while building object with type '" + (c.ObjectType?.ToString() ?? "(root)") + "'";

        /// A new T from its constructor (the [Inject] one, else the one with most parameters), extra args first, then injected.
        public T Instantiate<T>(IEnumerable<object> extraArgs = null) => (T)Instantiate(typeof(T), extraArgs?.ToArray() ?? new object[0]);

        /// <summary>
        /// Has no circular-dependency check: Zenject reports a cycle of constructor dependencies,
        /// while here Single calls create before storing the result, so such a cycle recurses until
        /// the stack overflows.
        /// </summary>
        internal object Instantiate(Type type, object[] args)
        {
            var ctor = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .OrderByDescending(x => x.IsDefined(typeof(InjectAttribute))).ThenByDescending(x => x.GetParameters().Length).FirstOrDefault();
            var extra = args.ToList();
            var o = ctor.Invoke(ctor.GetParameters().Select(p => Arg(p.ParameterType, p.GetCustomAttribute<InjectAttribute>(), type, null, extra)).ToArray());
            InjectMembers(o, extra);
            return o;
        }

        object Arg(Type t, InjectAttribute a, Type owner, object instance, List<object> extra)
        {
            var e = extra.FirstOrDefault(x => x != null && t.IsInstanceOfType(x));
            if (e != null) { extra.Remove(e); return e; }
            return Resolve(new InjectContext { Container = this, MemberType = t, ObjectType = owner, ObjectInstance = instance, Identifier = a?.Id });
        }

        public void Inject(object injectable) => InjectMembers(injectable, new List<object>());

        internal static void InjectOnce(DiContainer c, object o)
        {
            if (o != null && !Injected.TryGetValue(o, out _)) c.Inject(o);
        }

        void InjectMembers(object o, List<object> extra)
        {
            Injected.AddOrUpdate(o, null);
            var (members, methods) = Injectables(o.GetType());
            foreach (var m in members)
                if (m is FieldInfo f) f.SetValue(o, Arg(f.FieldType, f.GetCustomAttribute<InjectAttribute>(), o.GetType(), o, extra));
                else if (m is PropertyInfo p) p.SetValue(o, Arg(p.PropertyType, p.GetCustomAttribute<InjectAttribute>(), o.GetType(), o, extra));
            foreach (var m in methods)
                m.Invoke(o, m.GetParameters().Select(p => Arg(p.ParameterType, p.GetCustomAttribute<InjectAttribute>(), o.GetType(), o, extra)).ToArray());
        }

        static (MemberInfo[] members, MethodInfo[] methods) Injectables(Type type)
        {
            if (Members.TryGetValue(type, out var r)) return r;
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            r = (chain.SelectMany(t => t.GetFields(All).Cast<MemberInfo>().Concat(t.GetProperties(All))).Where(m => m.IsDefined(typeof(InjectAttribute))).ToArray(),
                 chain.SelectMany(t => t.GetMethods(All)).Where(m => m.IsDefined(typeof(InjectAttribute))).ToArray());
            return Members[type] = r;
        }

        /// Injects every MonoBehaviour under the GameObject, children before parents, inactive ones too.
        public void InjectGameObject(GameObject go)
        {
            foreach (var m in go.GetComponentsInChildren<MonoBehaviour>(true).Reverse()) Inject(m);
        }

        public GameObject InstantiatePrefab(Object prefab) => InstantiatePrefab(prefab, null);

        /// Instantiates the prefab inactive, injects the copy's hierarchy, then gives it the prefab's active state.
        public GameObject InstantiatePrefab(Object prefab, Transform parent)
        {
            var source = prefab as GameObject ?? ((Component)prefab).gameObject;
            var active = source.activeSelf;
            source.SetActive(false);
            var go = Object.Instantiate(source, parent ?? DefaultParent);
            source.SetActive(active);
            InjectGameObject(go);
            go.SetActive(active);
            return go;
        }

        internal void ResolveNonLazy()
        {
            foreach (var b in NonLazyBindings.ToArray()) b.Get(new InjectContext { Container = this, MemberType = b.Contracts[0], Identifier = b.Id });
        }

        internal List<T> ResolveLocal<T>() => _bindings.ToArray().Where(b => b.When == null && b.Id == null && b.Contracts.Contains(typeof(T)))
            .Select(b => (T)b.Get(new InjectContext { Container = this, MemberType = typeof(T), Identifier = b.Id })).Distinct().ToList();
    }
}
