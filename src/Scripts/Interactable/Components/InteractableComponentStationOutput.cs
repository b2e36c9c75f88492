/*
 * Points at a station's output cell and waits on it: Select finds the cell by Path and uid, parks
 * the shared selecter there with the finger hidden and the circle shown, and fires the press
 * callback once when the cell reports an item was set.
 */
namespace InteractableInterface.StandartView
{
    using System;
    using InteractableInterface.Interfaces;
    using InteractableInterface.Signals;
    using Survival.Widgets;
    using Survival.Windows.Panels;
    using UnityEngine;
    using Zenject;

    public class InteractableComponentStationOutput : MonoBehaviour, IInteractableComponent
    {
        private Transform _parent;

        [Inject] private readonly UnregisterInteractable _unregister;
        [Inject] private readonly InteractableSelecterInventory _selecter;
        [Inject] private readonly InteractableManager _interactableManager;
        [Inject] private readonly ManufactureManager _manufactureManager;

        private Action<string, string> _onPress;
        public string ComponentUid { get; private set; }
        public string Path { get; set; }
        public bool IsCustomizedSelect => true;
        public bool IsSelected { get; set; }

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
            // Unlike the input component, the uid is used unchanged to find the cell; with no
            // match nothing is shown.
            var target = _interactableManager.GetComponentTransform(Path, ComponentUid);
            if (target == null)
            {
                return;
            }

            var cell = target.GetComponent<UIDragItemCell>();
            // The handler unsubscribes itself, so one set event yields one press; another press
            // needs a new Select.
            cell.ListenSet(() =>
                {
                    OnClick();
                    cell.UnlistenSet();
                });

            _selecter.gameObject.SetActive(true);

            _selecter.transform.position = target.position;
            _selecter.Finger.enabled = false;
            _selecter.Circle.gameObject.SetActive(true);
        }

        /// <summary>
        /// Restores the finger and hides the circle, putting the shared selecter back in the state
        /// the sliding components expect before it is hidden.
        /// </summary>
        public void Deselect()
        {
            Debug.Log("[InteractableComponentStationOutput] Deselect");
            _selecter.Finger.enabled = true;
            _selecter.Circle.gameObject.SetActive(false);
            _selecter.gameObject.SetActive(false);
        }


        public void SetComponentUid(string uid)
        {
            ComponentUid = uid;
        }

        public void OnClick()
        {
            _onPress?.Invoke(Path, ComponentUid);
        }
    }
}
