/*
 * An item-type description panel: Init writes the title into a legacy UI Text and the body into a
 * TextMeshPro label, then passes the target point to the base Init with false.
 */
using InteractableDescription.Enums;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace InteractableDescription.Views
{
    public class ItemDescription : BaseDescription
    {
        [SerializeField] private Text _title;
        [SerializeField] private TMPro.TMP_Text _text;

        [Header("----- Test ------")]
        [SerializeField] private RectTransform _transform;

        public override DescriptionType Type => DescriptionType.Item;
        public void Init(string title, string text, Vector3 target)
        {
            _title.text = title;
            _text.text = text;
            Init(target, false);
        }
    }
}
