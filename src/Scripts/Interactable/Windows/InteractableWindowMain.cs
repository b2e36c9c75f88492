/*
 * Main window view that owns the generic selecter and drives the selection of components. Awake
 * moves the HUD interface and the HUD controller under this view and puts the selecter last under
 * the HUD controller so it draws above it. Selection is delayed one frame by a coroutine, and
 * UpdateState folds repeated requests into one call at the end of the frame.
 */
namespace InteractableInterface.View
{
    using System;
    using System.Collections;
    using Acme.Gui;
    using InteractableInterface.Interfaces;
    using InteractableInterface.Models;
    using InteractableInterface.StandartView;
    using UnityEngine;

    public class InteractableView : MonoBehaviour, IInteractableWindow
    {
        [SerializeField] private InteractableSelecter _selecterPref;
        private InteractableSelecter _selecter;
        private ComponentData _currentComponent;

        public string WindowUid => "Main";
        public bool IsActive => gameObject.activeSelf;

        public void Listen(Action onUpdate)
        {
            _updateState = onUpdate;
        }

        public void Unlisten()
        {
            _updateState = null;
        }

        public event Action _updateState;

        private void Awake()
        {
            _selecter = Instantiate(_selecterPref);
            FindObjectOfType<UIHudInterface>().transform.SetParent(transform);
            var hudController = FindObjectOfType<UIHudController>().transform;
            hudController.SetParent(transform);
            _selecter.transform.SetParent(hudController);
            _selecter.transform.SetAsLastSibling();
        }

        private Coroutine _routine;

        public void Select(ComponentData component)
        {
            // Any pending selection is stopped before the null check, so a null component still
            // cancels it.
            if (_routine != null)
            {
                StopCoroutine(_routine);
            }

            if (component == null || component.Transform == null)
            {
                return;
            }

            _routine = StartCoroutine(SelectObject(component));
        }

        private IEnumerator SelectObject(ComponentData component)
        {
            yield return null;
            // Components with customized selection draw their own highlight; the others get the
            // shared selecter placed on their transform.
            if (!component.IComponent.IsCustomizedSelect)
            {
                _selecter.Select(component.Transform);
            }

            component.IComponent.Select();
            component.IComponent.IsSelected = true;
            _routine = null;
        }

        public void Deselect(ComponentData component)
        {
            if (!component.IComponent.IsCustomizedSelect)
            {
                _selecter.Deselect();
            }

            component.IComponent.Deselect();
            component.IComponent.IsSelected = false;
        }

        private Coroutine _routineUpdate;

        public void UpdateState(Action update)
        {
            // While one update is waiting, further requests are dropped; calls made while the
            // object is inactive are dropped too.
            if (!gameObject.activeSelf || _routineUpdate != null)
            {
                return;
            }

            _routineUpdate = StartCoroutine(WaitUpdate(update));
        }

        private IEnumerator WaitUpdate(Action update)
        {
            yield return new WaitForEndOfFrame();
            update.Invoke();
            _routineUpdate = null;
        }

        private void OnDisable()
        {
            // Disabling the object stops the coroutine, so the handle is cleared here or later
            // updates would never start.
            _routineUpdate = null;
        }
    }
}
