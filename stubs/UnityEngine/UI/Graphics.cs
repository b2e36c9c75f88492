// Stands in for uGUI's graphics: Graphic, MaskableGraphic, Image, Text (they keep their state; nothing is drawn).
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : EventSystems.UIBehaviour
    {
        Color _color = Color.white;
        public virtual Color color { get => _color; set => _color = value; }
        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        Sprite _sprite;
        float _fillAmount = 1f;
        public Sprite sprite { get => _sprite; set => _sprite = value; }
        public float fillAmount { get => _fillAmount; set => _fillAmount = System.Math.Clamp(value, 0f, 1f); }
    }

    public class Text : MaskableGraphic
    {
        string _text = "";
        public virtual string text { get => _text; set => _text = value ?? ""; }
        /// <summary>
        /// A plain field in this stub, where uGUI has a property.
        /// </summary>
        public int fontSize = 14;
    }
}
