/*
 * Base button that splits pointer input into a press report and a click action. Pointer down calls
 * _press with true and the event data, and pointer up calls it with false and null. The click
 * action runs from OnPointerClick, which Unity raises only when the release lands on the object
 * that was pressed.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Survival.Widgets.UI.Button
{
    public class UISimpleButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        protected Action _callback = () => { };
        protected Action<bool, PointerEventData> _press = (a, b) => { };

        public virtual void Listen(Action click)
        {
            _callback = click;
        }

        public virtual void Listen(Action click, Action<bool, PointerEventData> press)
        {
            _callback = click;
            _press = press;
        }

        public virtual void Unlisten()
        {
            _callback = () => { };
            _press = (a, b) => { };
        }

        public void Deactivate(bool instantly)
        {
            // Handlers are cleared first, so the button ignores input while it shrinks over 0.3
            // seconds before switching off.
            Unlisten();
            if (instantly)
                gameObject.SetActive(false);
            else
                transform.DOScale(Vector3.zero, 0.3f).OnComplete(() => gameObject.SetActive(false));
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _press(true, eventData);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            _press(false, null);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            _callback();
        }
    }
}
