/*
 * Makes a map marker interactable: its uid is the marker's SupportUid, selection keeps the marker
 * visible and sets the animator's pulse flag, and a pointer click reports Path and uid to the
 * press listener. SetComponentUid(Marker) must run before ComponentUid, Select or Deselect is
 * used, since they all read the marker.
 */
namespace InteractableInterface.StandartView
{
    using System;
    using InteractableInterface.Interfaces;
    using InteractableInterface.Signals;
    using Markers.Models;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using Zenject;

    public class InteractableComponentMarker : MonoBehaviour, IInteractableComponent, IPointerClickHandler
    {
        [SerializeField] private Animator _animator;

        private Transform _parent;
        private Marker _marker;

        [Inject] private readonly UnregisterInteractable _unregister;
        private Action<string, string> _onPress;

        private bool _isStarted;

        /// <summary>
        /// Hashed once, so every instance sets the animator bool without hashing the string again.
        /// </summary>
        static readonly int _highlight = Animator.StringToHash("Pulse");

        public string ComponentUid => _marker.SupportUid;
        public string Path { get; set; }
        public bool IsCustomizedSelect => true;
        public bool IsSelected { get; set; }

        private void Start()
        {
            _isStarted = true;
        }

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
            _marker.IsAlwaysVisible = true;
            _animator.SetBool(_highlight, true);
        }

        public void Deselect()
        {
            _marker.IsAlwaysVisible = false;
            _animator.SetBool(_highlight, false);
        }

        /// <summary>
        /// The string overload ignores its argument; the uid comes only from the marker.
        /// </summary>
        public void SetComponentUid(string uid)
        {
        }

        public void SetComponentUid(Marker marker)
        {
            _marker = marker;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            _onPress?.Invoke(Path, ComponentUid);
        }

        /// <summary>
        /// The first enable happens before Start and is skipped; each later re-enable reapplies the
        /// stored IsSelected state to the marker and the animator.
        /// </summary>
        private void OnEnable()
        {
            if (!_isStarted)
            {
                return;
            }

            if (IsSelected)
            {
                Select();
            }
            else
            {
                Deselect();
            }
        }
    }
}
