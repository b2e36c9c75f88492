/*
 * Registry of Observable instances grouped by value type and then by uid. RegisterObservable adds
 * an instance, hooks it to level unload when it opts in, and on a duplicate uid hands the caller
 * the stored instance through the ref parameter. GetObserver creates and registers an observable
 * on first request, so all callers asking for the same type and uid share one instance.
 */
using System;
using System.Collections.Generic;
using LoadLevelManager.Signals;
using Observer.Models;

namespace Observer
{
    public class ObserverManager
    {
        private readonly UnloadLevel _unLoadLevel;

        private Action _remove;

        private Dictionary<Type, Dictionary<string, object>> _typesObservable =
            new Dictionary<Type, Dictionary<string, object>>();

        public ObserverManager(UnloadLevel unLoadLevel)
        {
            _unLoadLevel = unLoadLevel;
        }

        public void RegisterObservable<T>(ref Observable<T> obj)
        {
            if (obj.DisposeInNewScene)
            {
                obj.Listen(_unLoadLevel,Remove<T>);
            }
            if (_typesObservable.ContainsKey(typeof(T)))
            {
                var data = _typesObservable[typeof(T)];
                if (data.ContainsKey(obj.Uid))
                {
                    D.Warning("[ObserverManager] Dublicate key added: "+obj.Uid);
                    // The ref parameter lets the caller go on using the stored instance instead of
                    // its own.
                    obj = (Observable<T>)data[obj.Uid];
                }
                else
                {
                    data.Add(obj.Uid, obj);
                }
            }
            else
            {
                Dictionary<string, object> data = new Dictionary<string, object>()
                {
                    {obj.Uid, obj}
                };
                _typesObservable.Add(typeof(T), data);
            }
        }

        public Interfaces.IObserver<T> GetObserver<T>(string uid)
        {
            if (!_typesObservable.ContainsKey(typeof(T)))
            {
                // An observable created here is disposed with the scene, so its entry disappears
                // on level unload and a later request makes a fresh one.
                Observable<T> observable = new Observable<T>(uid, true);
                RegisterObservable<T>(ref observable);
            }
            else if (!_typesObservable[typeof(T)].ContainsKey(uid))
            {
                Observable<T> observable = new Observable<T>(uid, true);
                RegisterObservable<T>(ref observable);
            }
            return (Interfaces.IObserver<T>)_typesObservable[typeof(T)][uid];
        }

        /// <summary>
        /// Called back by an observable's Dispose to drop its uid from the table for its type.
        /// </summary>
        private void Remove<T>(string uid)
        {
            _typesObservable[typeof(T)].Remove(uid);
        }
    }
}
