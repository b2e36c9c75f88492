using UnityEngine;
using Zenject;

namespace Acme.Gui
{
    // Makes a control view (HUD) under the scene's UIHudController, shown at once.
    public class UiControllerFactory<T> : IFactory<T> where T : Object
    {
        private readonly T _prefab;
        private readonly UIHudController _root;
        private readonly PrefabsFactory _factory;

        public UiControllerFactory(T prefab, UIHudController root, PrefabsFactory factory)
        {
            _prefab = prefab;
            _root = root;
            _factory = factory;
        }

        public T Create()
        {
            var view = _factory.Create(_prefab, _root.transform);
            ((Component)(object)view).gameObject.SetActive(true);
            return view;
        }
    }
}
