/*
 * A serializable pair naming a component by window path and uid, copied from a ComponentData's
 * component.
 */
namespace InteractableInterface
{
    [System.Serializable]
    public struct Select
    {
        public string Path;
        public string ComponentUid;

        public Select(InteractableInterface.Models.ComponentData data)
        {
            Path = data.IComponent.Path;
            ComponentUid = data.IComponent.ComponentUid;
        }
    }
}
