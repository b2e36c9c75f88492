/*
 * Zenject factory that instantiates one fixed prefab under one fixed root through PrefabsFactory.
 * The injected constructor takes its root from UIHudInterface. The protected one lets a subclass
 * choose another root, as UiControllerFactory does with UIHudController.
 */
using UnityEngine;
using Zenject;

namespace Acme.Gui
{
    // Makes an interface view (windows, panels) under the scene's UIHudInterface.
    public class UiInterfaceFactory<T> : IFactory<T> where T : Object
    {
        private readonly T _prefab;
        private readonly Transform _root;
        private readonly PrefabsFactory _factory;

        [Inject]
        public UiInterfaceFactory(T prefab, UIHudInterface root, PrefabsFactory factory) : this(prefab, root.transform, factory)
        {
        }

        protected UiInterfaceFactory(T prefab, Transform root, PrefabsFactory factory)
        {
            _prefab = prefab;
            _root = root;
            _factory = factory;
        }

        public virtual T Create()
        {
            return _factory.Create(_prefab, _root);
        }
    }
}
