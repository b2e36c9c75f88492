/*
 * Slot cell that shows either an item or a background placeholder and takes part in drag and drop
 * between cells. A press reports the cell's index and storage through the click action. A drag
 * carries the cell's sprite and label on a shared UIDragItem that follows the pointer. Releasing
 * over another cell runs that target cell's drop action with the target's own index and storage,
 * then passes the hit object to the source cell's end-drag listener.
 */
using System;
using Acme.Helpers;
using Containers;
using Other.UISupport;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Survival.Widgets
{
    public class UIDragItemCell : MonoBehaviour, 
        IPointerDownHandler,
        IBeginDragHandler, 
        IDragHandler, 
        IPointerUpHandler,
        IEndDragHandler
    {
        [SerializeField] private Image _select;
        [SerializeField] private Image _icon;
        [SerializeField] private Image _iconBacground;
        [SerializeField] private Text _label;
        [SerializeField] private Text _labelBackground;
        [SerializeField] private Animator _anim;
        private static readonly int _animBlink = Animator.StringToHash("Blink");

        private Action<int, IStorage> _onClick;
        private float _size;
        private Action<int, IStorage> _onDrag;
        private UIDragItem _dragItem;
        
        private int _index;
        private IStorage _storage;

        private Action _onBeginDrag;
        private Action<GameObject> _onEndDrag;
        /// <summary>
        /// This is true while the item icon and label are shown; Active and Clear use it to skip
        /// repeated work.
        /// </summary>
        private bool _active;
        /// <summary>
        /// SetBackground sets this and only ClearAll clears it; it tells Clear to bring the
        /// placeholder back when the item is removed.
        /// </summary>
        private bool _background;
        private Action _onSet;

        /// <summary>
        /// Listen replaces the click and drop actions. Unlisten clears only those two and leaves
        /// the drag item, index and storage in place.
        /// </summary>
        public void Listen(
            int index, 
            Action<int, IStorage> onClick, 
            Action<int, IStorage> onDrag, 
            UIDragItem dragItem, 
            IStorage storage)
        {
            _onClick = onClick;
            _onDrag = onDrag;
            _dragItem = dragItem;
            _index = index;
            _storage = storage;
        }

        public void ListenSet(Action onSet)
        {
            _onSet = onSet;
        }

        public void UnlistenSet()
        {
            _onSet = null;
        }
        
        public void SetBlink(bool cond)
        {
            _anim.SetBool(_animBlink, cond);
        }

        public void Unlisten()
        {
            _onClick = null;
            _onDrag = null;
        }

        public void ListenEndDrag(Action onBeginDrag, Action<GameObject> onEndDrag)
        {
            _onBeginDrag = onBeginDrag;
            _onEndDrag = onEndDrag;
        }
        
        public void UnlistenEndDrag()
        {
            _onBeginDrag = null;
            _onEndDrag = null;
        }

        public void Set(string icon, string label = "")
        {
            if (!string.IsNullOrEmpty(icon))
            {
                // The visuals are rewritten only when the sprite name or the label text has
                // changed, so _onSet fires only on real changes: calling Set("wood", "3") twice in
                // a row invokes it once.
                if (_icon.sprite == null
                    || _icon.sprite.name != icon
                    || _label.text != label)
                {
                    _icon.enabled = true;
                    _icon.SetSprite(icon);
                    _label.enabled = true;
                    _label.text = label;
                    // An item hides the placeholder pair but leaves _background set, so a later
                    // Clear can restore it.
                    _iconBacground.enabled = false;
                    _labelBackground.enabled = false;
                    _onSet?.Invoke();
                }
                // This runs even when nothing changed, so it shows the icon again if Clear had
                // hidden it.
                Active();
            }
            else
            {
                Clear();
            }
        }

        public void SetBackground(string icon, string label = "")
        {
            if (!string.IsNullOrEmpty(icon))
            {
                if (_iconBacground.sprite == null
                    || _iconBacground.sprite.name != icon
                    || _labelBackground.text != label)
                {
                    _iconBacground.enabled = true;
                    _iconBacground.SetSprite(icon);
                    _labelBackground.enabled = true;
                    _labelBackground.text = label;
                    _icon.enabled = false;
                    _label.enabled = false;
                    // This marks the item as hidden, so the next Set turns its icon back on
                    // through Active.
                    _active = false;
                }
                _background = true;
            }
        }

        public void DisableBackground()
        {
            Debug.LogError("UIDragItemCell DisableBackground не описан");
        }

        private void Active()
        {
            if (_active) return;
            _active = true;
            _icon.enabled = true;
            _label.enabled = true;
        }
        
        public void Clear()
        {
            // Only an active cell is cleared, so repeated calls do nothing and a cell already
            // showing its placeholder keeps it.
            if (!_active) return;
            _active = false;
            _icon.enabled = false;
            _label.enabled = false;
            _select.Deactivate();
            if (!_background) return;
            _iconBacground.enabled = true;
            _labelBackground.enabled = true;
        }

        public void ClearAll()
        {
            _iconBacground.enabled = false;
            _labelBackground.enabled = false;
            // The flag is dropped before Clear, so Clear does not turn the placeholder back on.
            _background = false;
            Clear();
        }

        public void Select()
        {
            if (_select != null)
                _select.Activate();
        }

        public void Deselect()
        {
            if (_select != null)
                _select.Deactivate();
        }
        
        private void BeginDrag(int index)
        {
            // This runs on pointer down, before any drag starts, so a plain press also reports the
            // index and storage.
            _onClick?.Invoke(index, _storage);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            BeginDrag(_index);
            _onBeginDrag?.Invoke();
            Debug.Log("[DragUI] OnDragDropStart");
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // No drag image is shown for an empty cell or for one without a click action.
            if (!_active) return;
            if (_onClick == null) return;

            _dragItem.SetItem(_icon.sprite != null ? _icon.sprite.name : string.Empty, _label.text);
            _dragItem.transform.position = eventData.position;
        }

        public void OnDrag(PointerEventData eventData)
        {
            _dragItem.transform.position = eventData.position;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
        }

        private void EndDrag()
        {
            _onDrag?.Invoke(_index, _storage);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // The target is whatever UI object the pointer is over at release; only a
            // UIDragItemCell there counts as a drop.
            var item = eventData.pointerEnter != null
                ? eventData.pointerEnter.GetComponent<UIDragItemCell>()
                : null;
            if (item)
            {
                // The target cell runs its own drop action, so that action receives the target's
                // index and storage, not the source's.
                item.EndDrag();
                _onEndDrag?.Invoke(eventData.pointerEnter);
            }
            _dragItem.Hide();
            Debug.Log("[DragUI] OnDragDropRelease");
        }
    }
}
