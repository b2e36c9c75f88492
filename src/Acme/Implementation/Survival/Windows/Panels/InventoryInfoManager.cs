/*
 * Manages the inventory-info panel, which shows the player's equipment slots and status bars.
 * Listen hooks the panel into the shared SelectionManager by registering the equipment storage,
 * installing the click filter and put filter that tie slots 0 to 3 to hat, cape, pants and boots,
 * and subscribing Refresh to selection changes. Unlisten removes the same hooks, so the two calls
 * are meant to come in pairs. Clicks and drags from the view are forwarded to the selection
 * manager against the equipment storage, and consumed items start hunger or thirst animations on
 * the view.
 */
using Acme.Gui.Abstractions;
using Acme.Gui.Interfaces;
using Containers;
using Containers.Controllers;
using Containers.Models;
using LoadLevelManager.Signals;
using Observer;
using Observer.Interfaces;
using Statistics.Signals;
using Survival.Controllers;
using Survival.Models;
using Survival.Signals;
using Survival.Views.Panels;
using Survival.Widgets;
using Things.Enums;
using Things.Models;
using UnityEngine;
using Zenject;

namespace Survival.Windows.Panels
{
    public class InventoryInfoManager : IBackpack, IPanel
    {
        private readonly UIInventoryInfoPanel _view;
        private readonly SaveGameManager _save;
        private readonly PlayerStatus _status;
        private readonly SelectionManager _selectionManager;
        private readonly UIDragItem _dragItem;
        private readonly Consume _consume;
        private readonly IStorage _equipment;
        private readonly IStorage _backpack;
        private readonly IStorage _belt;
        private readonly EventMessage _eventMessage;

        [Inject]
        public InventoryInfoManager(UIInventoryInfoPanel view, SaveGameManager save, PlayerStatus status, SelectionManager selectionManager, UIDragItem dragItem, [Inject(Id = "equipment")] IStorage equipment, [Inject(Id = "backpack")] IStorage backpack, [Inject(Id = "belt")] IStorage belt, Consume consume,EventMessage eventMessage)
        {
            _view = view;
            _save = save;
            _status = status;
            _selectionManager = selectionManager;
            _dragItem = dragItem;
            _equipment = equipment;
            _backpack = backpack;
            _belt = belt;
            _consume = consume;
            _eventMessage = eventMessage;
            // The view receives the equipment storage once, at construction, before any Listen
            // call.
            _view.SetEquipment(_equipment);
        }

        public string Uid => "InventoryInfo";

        /// <summary>
        /// Click filter for the selection manager. For equipment cells it passes only when the cell
        /// holds a thing whose kind matches the slot: a Cape at index 1 passes, while a Cape at
        /// index 0 or an empty cell fails. Cells of any other storage, and a null container, always
        /// pass.
        /// </summary>
        private bool Filter(Cell cell, int index, CellContainer container)
        {
            if ((container != null) && (container.Storage == _equipment))
            {
                if ((cell == null) || (cell.Thing == null)) return false;
                switch (cell.Thing.Kind)
                {
                    case (ThingClass.Hat):
                        return (index == 0);
                    case (ThingClass.Cape):
                        return (index == 1);
                    case (ThingClass.Pants):
                        return (index == 2);
                    case (ThingClass.Boots):
                        return (index == 3);
                    default:
                        return false;
                }
            }

            return true;
        }


        /// <summary>
        /// A single item can start one animation, both or neither, depending on which of its hunger
        /// and thirst effects are positive.
        /// </summary>
        private void OnConsume(Item item)
        {
            if (item.OnConsume.Hunger > 0)
            {
                _view.StartHungerAnimation();
            }

            if (item.OnConsume.Thirst > 0)
            {
                _view.StartThirstAnimation();
            }
        }

        /// <summary>
        /// Put filter that decides whether a thing may go into a cell. In the equipment storage a
        /// null cell, or one without a thing, is accepted. Otherwise the thing's kind must match
        /// the slot index (0 hat, 1 cape, 2 pants, 3 boots), and any index above 3 is refused.
        /// Cells of every other storage, and a null container, are accepted.
        /// </summary>
        private bool PutFilter(Cell cell, int index, CellContainer container)
        {
            if (container != null)
            {
                if (container.Storage == _equipment)
                {
                    if ((cell == null) || (cell.Thing == null)) return true;
                    switch (index)
                    {
                        case (0):
                            return (ThingClass.Hat == cell.Thing.Kind);
                        case (1):
                            return (ThingClass.Cape == cell.Thing.Kind);
                        case (2):
                            return (ThingClass.Pants == cell.Thing.Kind);
                        case (3):
                            return (ThingClass.Boots == cell.Thing.Kind);
                        default:
                            return false;
                    }
                }

                if (container.Storage == _backpack) return true;
            }

            return true;
        }


        public void Attach(Transform parent)
        {
            _view.Attach(parent);
        }

        public void Detach()
        {
            _view.Detach();
        }

        public void Listen()
        {
            _selectionManager.Listen(Refresh);
            _selectionManager.Register(_equipment);
            _selectionManager.PutFilter(PutFilter);
            _selectionManager.Filter(Filter);
            _view.Listen(OnInventory, OnInventoryDrag, _dragItem);
            _consume.Listen(OnConsume);
        }

        /// <summary>
        /// Passes the same method references that Listen registered, so the selection manager and
        /// the consume signal can find and remove them.
        /// </summary>
        public void Unlisten()
        {
            _selectionManager.Unlisten(Refresh);
            _selectionManager.Unregister(_equipment);
            _selectionManager.Unfilter(Filter);
            _selectionManager.PutUnfilter(PutFilter);
            _view.Unlisten();
            _consume.Unlisten(OnConsume);
        }

        /// <summary>
        /// The storage argument from the view is not used; the click is always reported against the
        /// equipment storage.
        /// </summary>
        private void OnInventory(int index, IStorage storage)
        {
            _selectionManager.OnClick(index, _equipment);
        }

        private void OnInventoryDrag(int index, IStorage storage)
        {
            _selectionManager.OnDrag(index, _equipment);
        }

        private void Refresh()
        {
            // The level shown is the saved level plus one, so saved level 0 displays as 1. Health
            // goes to the view as its normalized value, while hunger and thirst are multiplied by
            // 100 and truncated to int, so 0.457 becomes 45.
            _view.Set("Player", _save.GetPlayer().Level+1, _status.Health.Normalized(), 100, (int) (_status.Hunger.Normalized()*100), (int) (_status.Thirst.Normalized()*100));
            _view.Refresh();
        }
    }
}
