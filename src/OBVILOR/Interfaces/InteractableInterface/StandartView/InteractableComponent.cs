/*
 * A UI element that a WindowData scan wraps as an interactable component: clicks report its window
 * path and uid to the callback set through Listen, and UpdateTree asks for a tree rebuild when the
 * element has moved under another parent.
 */
using System;
using UnityEngine;
using InteractableInterface.Interfaces;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Zenject;
using InteractableInterface.Signals;

namespace InteractableInterface.StandartView
{
    public class InteractableComponent : MonoBehaviour, IInteractableComponent, IPointerClickHandler
    {
        [SerializeField] string _uid;
        public string ComponentUid => _uid;

        /// <summary>
        /// Inspector flag exposed as IsCustomizedSelect.
        /// </summary>
        [SerializeField] bool _isCustomizedHighlited;
        public string Path { get; set; }
        public bool IsCustomizedSelect => _isCustomizedHighlited;
        public bool IsSelected { get; set; }

        Transform _parent;
        [Inject] UpdateInterfaceTree _updateTree;
        [Inject] UnregisterInteractable _unregister;

        Action<string, string> _onPress;

        public void Listen(Action<string, string> onPress)
        {
            _onPress = onPress;
        }
        public void Unlisten()
        {
            _onPress = null;
        }

        public void Select()
        {

        }
        public void Deselect()
        {

        }

        public void SetComponentUid(string uid)
        {
            _uid = uid;
        }

        /// <summary>
        /// Fires only when the parent differs from the one seen at the last call; the first call
        /// fires whenever a parent exists.
        /// </summary>
        public void UpdateTree()
        {
            if (_parent != transform.parent)
            {
                _parent = transform.parent;
                _updateTree.Fire();
            }
        }

        /// <summary>
        /// After Unlisten the callback is null and clicks are ignored.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (_onPress != null)
                _onPress(Path, ComponentUid);
        }
    }
}
