using UnityEngine;

namespace Acme.Gui
{
    // Makes a control view (HUD) under the scene's UIHudController; a HUD view is shown as soon as it is made.
    public class UiControllerFactory<T> : UiInterfaceFactory<T> where T : Object
    {
        public UiControllerFactory(T prefab, UIHudController root, PrefabsFactory factory) : base(prefab, root.transform, factory)
        {
        }

        public override T Create()
        {
            var view = base.Create();
            ((Component)(object)view).gameObject.SetActive(true);
            return view;
        }
    }
}
