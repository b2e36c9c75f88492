/*
 * Manages the inventory panel that shows the belt and backpack storages. The constructor binds
 * both storages to the view once, and Attach places the view under the given parent and redraws it
 * at once. Unlisten unregisters both storages and the view's refresh callback from the selection
 * manager, stops the view's listeners and fires the pause signal with false.
 */
using Acme.Gui.Abstractions;
using Acme.Gui.Interfaces;
using Acme.Gui.Signals;
using Containers;
using Survival.Controllers;
using Survival.Signals;
using Survival.Views.Panels;
using UnityEngine;
using Zenject;

namespace Survival.Windows.Panels
{
    public class InventoryManager : IBackpack, IPanel
    {
        private readonly UIInventoryPanel _view;
        private readonly IStorage _inventory;
        private readonly IStorage _belt;
        private readonly SelectionManager _selection;
        private readonly Pause _onPause;
        private readonly SaveGameManager _save;

        [Inject]
        public InventoryManager(UIInventoryPanel view,
            [Inject(Id = "belt")] IStorage belt, [Inject(Id = "backpack")] IStorage inventory,
            SelectionManager selection, Pause onPause,
            SaveGameManager save)
        {
            _view = view;
            _belt = belt;
            _inventory = inventory;
            _selection = selection;
            _onPause = onPause;
            _save = save;
            _view.SetBelt(_belt);
            _view.SetInventory(_inventory);
        }

        public string Uid => "Inventory";

        public void Attach(Transform parent)
        {
            _view.Attach(parent);
            _view.Refresh();
        }

        public void Detach()
        {
            _view.Detach();
        }

        public void Listen()
        {
        }

        public void Unlisten()
        {
            _selection.Unlisten(_view.Refresh);
            _selection.Unregister(_belt, _inventory);
            _view.Unlisten();
            _onPause.Fire(false);
        }

        private void OnBelt(int index)
        {
            _selection.OnClick(index, _belt);
        }

        private void OnInventory(int index)
        {
            _selection.OnClick(index, _inventory);
        }

        /// <summary>
        /// Updates the action buttons from the current selection. Use is enabled only for
        /// Consumable or Food things, and Split only when the stack holds more than one, so a
        /// quantity of 1 disables it. Remove follows the thing's destructible flag. With no
        /// selection, or a selected cell without a thing, the view is deselected instead.
        /// </summary>
        private void Refresh()
        {
            _view.Refresh();
            var selected = _selection.Selected;
            if ((selected != null) && (selected.Thing != null))
            {
                _view.SetUse((selected.Thing.Kind == Things.Enums.ThingClass.Consumable)||(selected.Thing.Kind == Things.Enums.ThingClass.Food));
                _view.SetSplit(selected.Quantity > 1);
                _view.SetRemove(selected.Thing.IsDesctructable);
            }
            else
            {
                _view.Deselect();
            }
        }
    }
}
