/*
 * Guides the player to drag an item from a source cell onto this station input. On selection it
 * looks up the source transform, waits for that cell's drag to end, and animates the shared
 * pointer from the cell to this object; a drag that ends on this object fires the press callback.
 */
namespace InteractableInterface.StandartView
{
    using System;
    using DG.Tweening;
    using InteractableInterface.Interfaces;
    using InteractableInterface.Signals;
    using Survival.Widgets;
    using UnityEngine;
    using Zenject;

    public class InteractableComponentStationInput : MonoBehaviour, IInteractableComponent
    {
        private Transform _parent;

        [Inject] private readonly UnregisterInteractable _unregister;
        [Inject] private readonly InteractableSelecterInventory _selecter;
        [Inject] private readonly InteractableManager _interactableManager;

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
            // The source cell uid is this uid with every "Input" removed, e.g. "OvenInput" gives
            // "Oven", looked up under the same Path.
            var target = _interactableManager.GetComponentTransform(Path, ComponentUid.Replace("Input", string.Empty));
            if (target == null)
            {
                return;
            }
            // The target is expected to carry a UIDragItemCell; the handler unsubscribes after the
            // first drag end, whether or not that drag ended here.
            var cell = target.GetComponent<UIDragItemCell>();
            cell.ListenEndDrag(null, (GameObject o) =>
                {
                    if (gameObject == o)
                    {
                        OnClick();
                    }

                    cell.UnlistenEndDrag();
                });

            _selecter.gameObject.SetActive(true);

            _selecter.transform.DOKill();
            _selecter.transform.position = target.position;

            // Completing the move re-runs Select, which repeats the lookup, the handler
            // registration and the slide until Deselect kills the tween.
            _selecter.transform.DOMove(transform.position, 2).SetEase(Ease.InOutCubic).OnComplete(Select);
        }

        public void Deselect()
        {
            Debug.Log("[InteractableComponentStationInput] Deselect");
            _selecter.transform.DOKill();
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
