// Stands in for uGUI's layout components and for Canvas and CanvasGroup (UnityEngine); they keep their settings, nothing is laid out.
namespace UnityEngine.UI
{
    public abstract class LayoutGroup : EventSystems.UIBehaviour { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100, 100), spacing;
    }

    public class LayoutElement : EventSystems.UIBehaviour
    {
        public float preferredWidth = -1;
    }
}

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        Camera _worldCamera;
        public Camera worldCamera { get => _worldCamera; set => _worldCamera = value; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        float _alpha = 1f;
        public float alpha { get => _alpha; set => _alpha = System.Math.Clamp(value, 0f, 1f); }
    }
}
