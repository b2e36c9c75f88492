/*
 * Sizes a text label's preferred layout width from the length of its text: the abstract base
 * exposes a Text property, and the layout subclass sets the width before it assigns the text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Other.UISupport
{
    [RequireComponent(typeof(LayoutElement),typeof(TMPro.TextMeshProUGUI))]
    public class AutosizeLayoutTextRect : AutosizeTextRect
    {
        [SerializeField] private LayoutElement _layout;
        [SerializeField] private TMPro.TMP_Text _text;
        [SerializeField] private int _minRectSize;
        [SerializeField] private int _maxRectSize;
        
        public override string Text
        {
            get => _text.text;
            set => SetText(value);
        }

        protected override void SetText(string text)
        {
            // The width is the font size times the whole part of the square root of the length; 50
            // characters give 7, so a font size of 36 yields 252 before clamping to the min and
            // max.
            int count = (int)Mathf.Sqrt(text.Length);
            var size = (_text.fontSize*count);
            size = Mathf.Clamp(size, _minRectSize,_maxRectSize);
            _layout.preferredWidth = size;
               
            _text.text = text;
        }
    }

    public abstract class AutosizeTextRect : MonoBehaviour
    {
        public abstract string Text { get; set; }
        protected abstract void SetText(string text);
    }
}
