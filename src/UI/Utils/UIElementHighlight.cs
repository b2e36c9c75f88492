/*
 * Switches a set of UI elements between highlight and default looks together; each UIElement
 * either swaps its Image sprite or, when UseColor is set, tints its Image and Text with the
 * matching colour.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Other
{
    public class UIElementHighlight : MonoBehaviour
    {
        [SerializeField] private UIElement[] Elements;

        public void SetHighlight()
        {
           foreach (var element in Elements)
           {
               element.SetHighlight();
           }
        }

        public void SetDefault()
        {
            foreach (var element in Elements)
            {
                element.SetDefault();
            }
        }
    }
    [System.Serializable]
    public class UIElement
    {
        public Image Sprite;
        public Text Text;
        
        public Sprite HighlightSprite;
        public Sprite DefaultSprite;
        
        public bool UseColor;

        public Color HighlightColor;
        public Color DefaultColor;

        public void SetHighlight()
        {
            // In sprite mode, Sprite must be assigned and Text is left unchanged.
            if (!UseColor)
            {
                Sprite.sprite = HighlightSprite;
            }
            else
            {
                // Unity's object bool check skips components that are unassigned or destroyed, so
                // in colour mode either one may be left empty.
                if (Sprite)
                {
                    Sprite.color = HighlightColor;
                }
                if (Text)
                {
                    Text.color = HighlightColor;
                }
            }
        }

        public void SetDefault()
        {
            if (!UseColor)
            {
                Sprite.sprite = DefaultSprite;
            }
            else
            {
                if (Sprite)
                {
                    Sprite.color = DefaultColor;
                }
                if (Text)
                {
                    Text.color = DefaultColor;
                }
            }
        }
    }
}
