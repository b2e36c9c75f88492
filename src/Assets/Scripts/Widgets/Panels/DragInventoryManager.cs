/*
 * Drives the backpack and belt panel while it is open. Listen wires the panel to the selection
 * manager, shows the coin count, fires Pause with true, and subscribes to the low-status and
 * consume signals; Unlisten undoes each of these. Selection changes trigger Refresh, which sets
 * the button states. A hunger or thirst signal makes matching food in the backpack blink until
 * something is consumed. Each step shows the full-inventory notice when no backpack cell is empty.
 */
using Survival.Controllers;
using Containers;
using Spreadsheets.Stepables;
using Survival.Views.Panels;
using UnityEngine;
using Zenject;
using Survival.Signals;
using Survival.Windows.Panels;

namespace Survival.Widgets
{
	public class DragInventoryManager : IStepable, IBackpack, Acme.Gui.Interfaces.IPanel
	{
		private readonly UIInventoryPanel _view;
		private readonly IStorage _inventory;
		private readonly IStorage _belt;
		private readonly SelectionManager _selection;
		private readonly Pause _onPause;
		private readonly UIDragItem _dragItem;
		private readonly SaveGameManager _save;
		private readonly LowStatusSignal _lowStatus;
		/// <summary>
		/// The status whose items are blinking. An empty string means nothing is blinking.
		/// </summary>
		private string _statusUid;
		private readonly HudBeltManager _beltManager;
		private readonly Consume _onConsume;


		public string Uid => "DragInventory";

		[Inject]
		public DragInventoryManager(
			UIInventoryPanel view,
			[Inject(Id = "belt")] IStorage belt,
			[Inject(Id = "backpack")] IStorage inventory,
			SelectionManager selection,
			Pause onPause,
			UIDragItem dragItem,
			SaveGameManager save,
			LowStatusSignal lowStatus,
			HudBeltManager beltManager,
			Consume onConsume
			)
		{
			_view = view;
			_belt = belt;
			_inventory = inventory;
			_selection = selection;
			_onPause = onPause;
			_dragItem = dragItem;
			_save = save;
			_lowStatus = lowStatus;
			_beltManager = beltManager;
			_onConsume = onConsume;

			_view.SetBelt(_belt);
			_view.SetInventory(_inventory);

			_statusUid = string.Empty;
		}

		public void Attach(Transform parent)
		{
			_view.Attach(parent);
		}

		public void ResetBlink()
		{
			if (_statusUid == string.Empty)
				return;

			// Only backpack cells blink; belt cells are left alone.
			for (var i = 0; i < _inventory.Cells.Length; i++)
				_view.SetBlink(false, i);

			_statusUid = string.Empty;
		}

		private void Blink(bool cond, string statusUid)
		{
			// An empty status leaves the current blink state unchanged.
			if (statusUid == string.Empty)
				return;

			_statusUid = statusUid;

			if (_statusUid == "Hunger")
			{
				for (var i = 0; i < _inventory.Cells.Length; i++)
				{
					// A cell blinks for Hunger only if it holds food whose consume effect gives
					// more than zero hunger. Every other cell is switched off.
					if(_inventory.Cells[i].Thing != null && _inventory.Cells[i].Thing.Kind == Things.Enums.ThingClass.Food && _inventory.Cells[i].Thing.OnConsume.Hunger > 0)
					{
						_view.SetBlink(true, i);
					}
					else
					{
						_view.SetBlink(false, i);
					}
				}
					
			}

			if (_statusUid == "Thirst")
			{
				for (var i = 0; i < _inventory.Cells.Length; i++)
				{
					if (_inventory.Cells[i].Thing != null && _inventory.Cells[i].Thing.Kind == Things.Enums.ThingClass.Food && _inventory.Cells[i].Thing.OnConsume.Thirst > 0)
					{
						_view.SetBlink(true, i);
					}
					else
					{
						_view.SetBlink(false, i);
					}
				}			
			}
		}

		public void Detach()
		{
			_view.Detach();
		}

		public void Listen()
		{
			Debug.Log("[DragInventoryManager] <color=green>Listen</color>");

			_selection.Listen(Refresh);
			_selection.Register(_belt, _inventory);

			_view.Listen(
				OnInventoryClick,
				OnInventoryDrag,
				OnBeltClick,
				OnBeltDrag,
				_selection.OnUse,
				_selection.OnSplit,
				_selection.OnRemove,
				_dragItem
			);

			_view.SetDublon(_save.GetPlayer().Dublon);

			_selection.Deselect();
			_onPause.Fire(true);

			_lowStatus.Listen(Blink);
			_onConsume.Listen(OnConsume);
		}

		public void Unlisten()
		{
			Debug.Log("[DragInventoryManager] <color=red>Unlisten</color>");

			_selection.Unlisten(Refresh);
			_selection.Unregister(_belt, _inventory);

			_view.Unlisten();
			_onPause.Fire(false);

			_lowStatus.Unlisten(Blink);
			_onConsume.Unlisten(OnConsume);
		}

		private void OnConsume(Things.Models.Item item)
        {
			ResetBlink();
		}


		private void OnBeltClick(int index, IStorage storage)
		{
			_selection.OnClick(index, storage);
		}

		private void OnInventoryClick(int index, IStorage storage)
		{
			_selection.OnClick(index, storage);
		}

		private void OnBeltDrag(int index, IStorage storage)
		{
			if (!_selection.OnDrag(index, storage))
				return;

			var thing = storage.Cells[index].Thing;
			if (thing == null)
				return;
			// A belt drag that the selection accepts passes a build item to the HUD belt, or null
			// for any other item. An empty cell or a refused drag sends nothing.
			_beltManager.OnBelt(thing.Kind == Things.Enums.ThingClass.Build ? storage.Cells[index].Thing : null);
		}

		private void OnInventoryDrag(int index, IStorage storage)
		{
			_selection.OnDrag(index, storage);

			// The blink is re-applied after a move so the highlight follows the food to its new
			// cell.
			if(_statusUid != string.Empty)
            {
				Blink(true, _statusUid);
			}	
		}

		private void Refresh()
		{
			_view.Refresh();

			var selection = _selection.Selected;
			if (selection != null && selection.Thing != null)
			{
				// Use is updated only for the belt and backpack. In any other container it keeps
				// its previous state.
				if (_selection.SelectedContainer.Storage.Uid.Equals("Belt") || _selection.SelectedContainer.Storage.Uid.Equals("Backpack"))
				{
					_view.SetUse(
						selection.Thing.Kind == Things.Enums.ThingClass.Consumable ||
						selection.Thing.Kind == Things.Enums.ThingClass.Food
					);
				}

				// Split needs a stack of more than one, and remove needs a destructible item.
				_view.SetSplit(selection.Quantity > 1);
				_view.SetRemove(selection.Thing.IsDesctructable);
			}
			else
			{
				_view.Deselect();
				_view.SetUse(false);
				_view.SetSplit(false);
				_view.SetRemove(false);
			}
		}

		/// <summary>
		/// Counts as paused whenever the panel's object is not active in the hierarchy.
		/// </summary>
		public bool IsPaused => !_view.gameObject.activeInHierarchy;

		public void Step()
		{
			_view.ShowInventoryFull(IsFull(_inventory));
		}

		/// <summary>
		/// True only when every cell of every given storage holds a thing. With no storages passed,
		/// the result is true.
		/// </summary>
		private bool IsFull(params IStorage[] storages)
		{
			foreach (var storage in storages)
			{
				foreach (var cell in storage.Cells)
				{
					if (cell.Thing == null)
						return false;
				}
			}
			return true;
		}
	}
}
