/*
 * Link view with a title and a text. Init fills them, stores the target's world position and the
 * hide callback, and activates the view, and Draw later places the arrow. Hide runs the base hide
 * and then the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using Other.UISupport;
using System;

namespace InteractableDescription.Views
{
    public class LinkDescription : BaseDescription
    {
        [SerializeField]
        private Text _title;
        [SerializeField]
        private AutosizeTextRect _text;
        [SerializeField]
        private Image _icon;

        private Coroutine _routine;
        private bool _movable;

        private Action _onHide = () => { };


        public override Enums.DescriptionType Type => Enums.DescriptionType.Link;

        public void Init(string title, string text, Transform target, Action onHide = null, bool moveable = false)
        {
            _title.text = title;
            _text.Text = text;
            // This replaces the no-op default even when the argument is null, which is why Hide
            // invokes it with ?.
            _onHide = onHide;
            _target = target.position;
            _moveable = moveable;

            Active();
        }

        public override void Hide()
        {
            base.Hide();
            _onHide?.Invoke();
        }
    }
}
