/*
 * Displays the belt storage and attaches to each belt cell an interactable component whose uid
 * follows the item in the matching storage slot. Awake adds and injects these components. Refresh
 * redraws the belt, derives the uids again from storage and fires the interface-tree update. A
 * select callback from an interactable clicks it only when the currently selected storage cell
 * holds that same item. Awake reads _beltStorage, so Initialize has to have run before the object
 * wakes.
 */
using System.Linq;
using UnityEngine;
using Acme.Gui.Abstractions;
using Survival.Widgets;
using Containers;
using System;
using System.Collections.Generic;
using Containers.Models;
using DG.Tweening;
using Zenject;
using InteractableInterface.Signals;
using InteractableInterface.StandartView;
using Survival.UIController;

namespace Survival.Views.Panels
{
    public class UIHudBeltPanel : AbstractPanel
    {
        [SerializeField]
        private UIContainerDisplay _belt;

        private IStorage _beltStorage;

        [Inject]
        private DiContainer _di;

        [Inject]
        private UpdateInterfaceTree _interfaceTree;

        private List<InteractableComponentBelt> _interactableList = new List<InteractableComponentBelt>();

        /// <summary>
        /// Builds one component per displayed belt cell and pairs it with the storage cell at the
        /// same position, so storage needs at least as many cells as the display.
        /// </summary>
        private void Awake()
        {
            var index = 0;
            foreach (var cell in _belt._cells) {

                var component = cell.gameObject.AddComponent<InteractableComponentBelt>();
                var slot = _beltStorage.Cells[index];
                // The uid is the item's uid when the slot holds an item, otherwise the slot index
                // as text. For example, an empty third slot gets "2".
                component.SetComponentUid(slot.Thing != null ? slot.Thing.Uid.Uid : index.ToString());
                component.Listen(OnSelect);

                _di.Inject(component);

                _interactableList.Add(component);

                index++;
            }
        }

        /// <summary>
        /// Finds the interactable by uid and the selected storage cell. It clicks only when that
        /// cell's item uid equals the interactable's uid, so an empty-slot uid such as "2" never
        /// clicks.
        /// </summary>
        private void OnSelect(string obj)
        {
            var interactable = _interactableList.FirstOrDefault(f => f.ComponentUid == obj);
            var cell = _beltStorage.Cells.FirstOrDefault(f => f.Selected);

            if (cell != null && interactable != null && cell.Thing != null) {

                if (cell.Thing.Uid.Uid == interactable.ComponentUid) {
                    interactable.OnPointerClick(null);
                }
            }
        }

        public void Listen(Action<int> onBelt)
        {
            _belt.Listen(onBelt);
        }

        public override void Unlisten()
        {
            _belt.Unlisten();
        }

        public void Initialize(IStorage beltStorage)
        {
            _beltStorage = beltStorage;
            _belt.Initialize(beltStorage);
        }

        public void OnHideBeltBar(bool state)
        {
            // Kills any running tween first so a new slide doesn't fight an unfinished one.
            transform.DOKill();

            // true slides the bar 500 local units down over 0.5 s. false brings it back to 0 over
            // 0.3 s.
            if (state)
            {
                transform.DOLocalMoveY(-500, 0.5f).SetEase(Ease.InBack);
            }
            else
            {
                transform.DOLocalMoveY(0, 0.3f).SetEase(Ease.OutBack);
            }
        }

        public void Refresh()
        {
            _belt.Refresh();

            RefreshInteractable();
        }

        /// <summary>
        /// Uses the same position pairing and uid rule as Awake. The tree update fires once, after
        /// all uids are set.
        /// </summary>
        private void RefreshInteractable()
        {
            var index = 0;
            foreach(var interactable in _interactableList)
            {
                var cell = _beltStorage.Cells[index];
                interactable.SetComponentUid(cell.Thing != null ? cell.Thing.Uid.Uid : index.ToString());

                index++;
            }

            _interfaceTree.Fire();
        }
    }
}
