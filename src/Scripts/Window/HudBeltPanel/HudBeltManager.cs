/*
 * Manages the belt HUD panel. It mirrors the belt CellContainer in the view, tracks the selected
 * cell, and fires FindConstructionPlace when a Build item becomes selected. The constructor
 * subscribes to pause, swimming, building-reset, hide-belt and level-unload signals for the
 * object's lifetime. Listen and Unlisten, which the hide-belt signal also calls, toggle storage
 * and view input. A selection requested through OnBelt(Item) is held in _needSelect until a Listen
 * that is not blocked by pause or swimming.
 */
namespace Survival.Windows.Panels
{
    using Containers.Controllers;
    using Things.Enums;
    using Widgets.UI.Button;
    using Acme.Gui.Interfaces;
    using Construct.Model;
    using Spreadsheets.Stepables;
    using Survival.Signals;
    using Survival.Views.Panels;
    using UnityEngine;

    public class HudBeltManager : IHud, IPanel
    {
        private readonly UIHudBeltPanel _view;
        private readonly CellContainer _belt;
        private readonly HideBeltBar _onHideBeltBar;
        private readonly Pause _onPause;
        private readonly Swimming _onSwimming;
        private readonly ResetBuilding _onResetBuilding;
        private readonly FindConstructionPlace _findConstructionPlace;
        private readonly LoadLevelManager.Signals.UnloadLevel _unloadLevel;

        private bool _isPause;
        private bool _isSwim;

        /// <summary>
        /// Index of the selected belt cell, -1 for none. It survives Unlisten, so the next Listen
        /// reselects the same cell.
        /// </summary>
        private int _itemSelected;
        private bool _initialized;
        private Things.Models.Item _needSelect;
        private bool _listen;

        public HudBeltManager(
            UIHudBeltPanel view,
            CellContainer belt,
        HideBeltBar onHideBeltBar,
        Pause onPause,
        Swimming onSwimming,
        ResetBuilding onResetBuilding,
        FindConstructionPlace findConstructionPlace,
            LoadLevelManager.Signals.UnloadLevel unloadLevel)
        {
            _view = view;
            _belt = belt;
            _onHideBeltBar = onHideBeltBar;
            _onPause = onPause;
            _onSwimming = onSwimming;
            _onResetBuilding = onResetBuilding;
            _findConstructionPlace = findConstructionPlace;
            _unloadLevel = unloadLevel;

            _view.Initialize(_belt.Storage);

            _onPause.Listen(b =>
            {
                _isPause = b;
            });
            _onSwimming.Listen(b =>
            {
                _isSwim = b;
            });
            _onResetBuilding.Listen(Refresh);
            _onHideBeltBar.Listen(OnHideBeltBar);
            // On level unload, Dispose removes the hide-belt and unload handlers.
            _unloadLevel.Listen(Dispose);
        }

        public string Uid => "Belt";

        private void Dispose()
        {
            _onHideBeltBar.Unlisten(OnHideBeltBar);
            _unloadLevel.Unlisten(Dispose);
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
            // Guarded so repeated calls, for example from OnHideBeltBar, do not add duplicate
            // storage listeners.
            if (_listen)
                return;
            _listen = true;
            Debug.Log("[BeltManager] <color=green>Listen</color>");


            _belt.Storage.Listen(Refresh);
            _view.Listen(OnBelt);

            // While paused or swimming, input is subscribed but the bar stays hidden, no selection
            // is applied and _needSelect stays pending.
            if (_isPause) return;
            if (_isSwim) return;
            _view.OnHideBeltBar(false);

            if (_needSelect == null)
            {
                OnBelt(_itemSelected);
            }
            else
            {
                // If the pending item is no longer on the belt, ItemIndexOf gives -1 and the
                // selection is cleared.
                OnBelt(ItemIndexOf(_needSelect));
                _needSelect = null;
            }

            Refresh();
        }

        public void Unlisten()
        {
            if (!_listen)
                return;
            _listen = false;
            Debug.Log("[BeltManager] <color=red>Unlisten</color>");

            _belt.Storage.Unlisten(Refresh);
            _view.Unlisten();
        }

        private void OnHideBeltBar(bool obj)
        {
            // Listen may itself show the bar, so the view call afterwards sets the final
            // visibility.
            if (obj)
                Unlisten();
            else Listen();
            _view.OnHideBeltBar(obj);
        }

        private void Refresh()
        {
            _view.Refresh();
        }

        private void OnBelt(int index)
        {
            // Take cells [empty, axe, empty] with the axe selected: tapping cell 2 does nothing,
            // unless the axe is a Build item, in which case cell 2 is selected without updating
            // _itemSelected. With nothing selected, tapping cell 0 selects cell 1, the first
            // filled cell, or changes nothing if every cell is empty.
            if (index != -1 && _belt.Storage.Cells[index].Thing == null)
            {
                var currentCell = _itemSelected == -1 ? null : _belt.Storage.Cells[_itemSelected];
                if (currentCell?.Thing != null)
                {
                    if (currentCell.Thing.Kind != ThingClass.Build) return;
                    Select(index);
                    return;
                }

                var i = 0;
                foreach (var cell in _belt.Storage.Cells)
                {
                    if (cell.Thing != null)
                    {
                        _itemSelected = i;
                        Select(i);
                        return;
                    }

                    i++;
                }
            }
            else
            {
                // Reached for -1 or an occupied cell; -1 clears the selection.
                _itemSelected = index;
                Select(index);
            }
        }

        private void Select(int index)
        {

            // Deselect runs before Select, so the previous cell is released even when index is -1.
            _belt.Deselect();
            _belt.Select(index);
            if (index == -1)
                return;
            var item = _belt.Storage.Cells[index].Thing;
            if (item != null)
                if (item.Kind == ThingClass.Build)
                {
                    _findConstructionPlace.Fire(item.Uid.Uid);
                }
        }

        /// <summary>
        /// Only records the item; the selection happens on the next unblocked Listen.
        /// </summary>
        public void OnBelt(Things.Models.Item item)
        {
            _needSelect = item;
        }

        /// <summary>
        /// Matches by reference and returns the first cell holding the item, or -1.
        /// </summary>
        private int ItemIndexOf(Things.Models.Item item)
        {
            for (int i = 0; i < _belt.Storage.Cells.Length; i++)
            {
                if (this._belt.Storage.Cells[i].Thing != item)
                {
                    continue;
                }

                return i;
            }

            return -1;
        }

    }

}
