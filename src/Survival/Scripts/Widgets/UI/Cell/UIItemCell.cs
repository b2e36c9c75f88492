/*
 * Clickable item cell with an icon, an amount label and a selection flag that subclasses can
 * extend. A click runs the parameterless actions first, then the index actions with the index from
 * the most recent Listen(int, Action<int>). Unlisten resets both sets of actions to empty.
 */
using System;
using Other.UISupport;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Survival.Widgets
{
    public class UIItemCell : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] protected Image _icon;
        [SerializeField] protected Text _amount;
        
        protected int _index;
        
        protected Action<int> _onClickInt = a => { };
        protected Action _onClick = () => { };
        
        public bool IsSelected { get; private set; }
        
        public void Listen(int index, Action<int> onClick)
        {
            _index = index;
            // Actions are added, not replaced, so calling Listen twice makes one click run both
            // until Unlisten is called.
            _onClickInt += onClick;
        }

        public virtual void Listen(Action onClick)
        {
            _onClick += onClick;
        }

        public virtual void Unlisten()
        {
            _onClickInt = a => { };
            _onClick = () => { };
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            OnClick();
        }

        protected virtual void OnClick()
        {
            _onClick();
            _onClickInt(_index);
        }

        public virtual void Set(string icon, string label = null)
        {
            // Only an exactly empty string hides the icon, and the label is written either way.
            if (icon != string.Empty)
            {
                _icon.enabled = true;
                _icon.SetSprite(icon);
            }
            else
            {
                _icon.enabled = false;
            }
            _amount.text = label;
        }

        public virtual void Clear()
        {
            // Clear hides the icon and empties the label but leaves IsSelected unchanged.
            _icon.enabled = false;
            _amount.text = string.Empty;
        }

        public virtual void Select()
        {
            IsSelected = true;
        }

        public virtual void Deselect()
        {
            IsSelected = false;
        }
    }
}
