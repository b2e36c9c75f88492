// Stands in for Zenject's old-style signals (v5): Signal<P1,..,TDerived> with Fire/Listen/Unlisten, and SignalManager.
using System;
using System.Collections.Generic;

namespace Zenject
{
    /// Keeps the signals declared in its container; drops their listeners when the container goes.
    public class SignalManager : ILateDisposable
    {
        readonly List<SignalBase> _signals = new List<SignalBase>();
        internal void Register(SignalBase signal) => _signals.Add(signal);
        public void LateDispose() { foreach (var s in _signals) s.Listeners.Clear(); }
    }

    public abstract class SignalBase
    {
        internal readonly List<Delegate> Listeners = new List<Delegate>();

        [Inject] void Construct(SignalManager manager) => manager.Register(this);

        protected void Add(Delegate d) => Listeners.Add(d);
        protected void Remove(Delegate d) => Listeners.Remove(d);
        /// A copy, so listeners added or removed while firing don't break the loop.
        protected Delegate[] Current() => Listeners.ToArray();
    }

    public abstract class Signal<TDerived> : SignalBase where TDerived : Signal<TDerived>
    {
        /// <summary>
        /// Zenject asserts that a listener is not added twice; this stub adds it again, so it then
        /// runs once per Listen. The same holds for the other arities.
        /// </summary>
        public void Listen(Action a) => Add(a);
        /// <summary>
        /// Removing a listener that was never added does nothing here, while Zenject asserts that
        /// the listener was found.
        /// </summary>
        public void Unlisten(Action a) => Remove(a);
        public void Fire() { foreach (Action a in Current()) a(); }
    }

    public abstract class Signal<P1, TDerived> : SignalBase where TDerived : Signal<P1, TDerived>
    {
        public void Listen(Action<P1> a) => Add(a);
        public void Unlisten(Action<P1> a) => Remove(a);
        public void Fire(P1 p1) { foreach (Action<P1> a in Current()) a(p1); }
    }

    public abstract class Signal<P1, P2, TDerived> : SignalBase where TDerived : Signal<P1, P2, TDerived>
    {
        public void Listen(Action<P1, P2> a) => Add(a);
        public void Unlisten(Action<P1, P2> a) => Remove(a);
        public void Fire(P1 p1, P2 p2) { foreach (Action<P1, P2> a in Current()) a(p1, p2); }
    }

    public abstract class Signal<P1, P2, P3, TDerived> : SignalBase where TDerived : Signal<P1, P2, P3, TDerived>
    {
        public void Listen(Action<P1, P2, P3> a) => Add(a);
        public void Unlisten(Action<P1, P2, P3> a) => Remove(a);
        public void Fire(P1 p1, P2 p2, P3 p3) { foreach (Action<P1, P2, P3> a in Current()) a(p1, p2, p3); }
    }
}
