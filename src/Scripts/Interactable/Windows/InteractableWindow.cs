/*
 * Window marker with a serialized uid whose single listener is called whenever the object is
 * enabled or disabled, so it can re-check IsActive, which follows activeInHierarchy.
 */
namespace InteractableInterface.StandartView
{
    using System;
    using InteractableInterface.Interfaces;
    using UnityEngine;

    public class InteractableWindow : MonoBehaviour, IInteractableWindow
    {
        [SerializeField] private string _uid;

        private Transform _parent;
        private Action _updateState;

        public string WindowUid => _uid;
        public bool IsActive => gameObject.activeInHierarchy;

        /// <summary>
        /// Replaces any previous listener; only one is kept.
        /// </summary>
        public void Listen(Action onUpdate)
        {
            _updateState = onUpdate;
        }

        public void Unlisten()
        {
            _updateState = null;
        }

        private void OnEnable()
        {
            _updateState?.Invoke();
        }

        private void OnDisable()
        {
            _updateState?.Invoke();
        }
    }
}
