/*
 * A component whose selection shows the shared inventory pointer sliding from this object to a
 * target transform. Set supplies the uid and target, and OnStart must follow Set and the Path
 * assignment, because OnClick reports the values OnStart copied rather than the live properties.
 */
namespace InteractableInterface.StandartView
{
    using System;
    using DG.Tweening;
    using InteractableInterface.Interfaces;
    using InteractableInterface.Signals;
    using UnityEngine;
    using Zenject;

    public class InteractableComponentInventory : MonoBehaviour, IInteractableComponent
    {
        private Transform _target;
        private Transform _parent;

        [Inject] private readonly UnregisterInteractable _unregister;
        [Inject] private readonly InteractableSelecterInventory _selecterInventory;

        public Action<string, string> _onPress;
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
            _selecterInventory.gameObject.SetActive(true);

            _selecterInventory.transform.DOKill();
            _selecterInventory.transform.position = transform.position;

            // Finishing the two-second move calls Select again, which snaps the pointer back here,
            // so the slide repeats until Deselect kills the tween.
            _selecterInventory.transform.DOMove(_target.position, 2).SetEase(Ease.InOutCubic).OnComplete(Select);
        }

        public void Deselect()
        {
            Debug.Log("[InteractableSelecteInventory] Deselect");
            _selecterInventory.transform.DOKill();
            _selecterInventory.gameObject.SetActive(false);
        }


        /// <summary>
        /// The uid comes from Set; this call leaves it unchanged.
        /// </summary>
        public void SetComponentUid(string uid)
        {
        }

        public void Set(string uid, Transform target)
        {
            ComponentUid = uid;
            _target = target;
        }

        private string _uid;
        private string _path;

        /// <summary>
        /// Reports the snapshot taken by OnStart, so calling it before OnStart passes nulls.
        /// </summary>
        public void OnClick()
        {
            _onPress?.Invoke(_path, _uid);
        }

        internal void OnStart()
        {
            _uid = ComponentUid;
            _path = Path;
        }
    }
}
