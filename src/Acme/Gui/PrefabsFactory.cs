using UnityEngine;
using Zenject;

namespace Acme.Gui
{
    // Makes a window's or panel's view from its prefab under a canvas root and injects it.
    public class PrefabsFactory
    {
        private readonly DiContainer _container;

        public PrefabsFactory(DiContainer container)
        {
            _container = container;
        }

        public T Create<T>(T prefab, Transform parent) where T : Object
        {
            return _container.InstantiatePrefab(prefab, parent).GetComponent<T>();
        }
    }
}
