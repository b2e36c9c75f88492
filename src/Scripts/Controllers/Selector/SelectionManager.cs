/*
 * Tracks one selected cell across all registered storage containers and turns click, drag, use,
 * split and remove commands into changes to those cells. Containers are built by the factory from
 * storages and found by storage uid. Pick filters gate selecting and dragging, and put filters
 * gate where a dragged or split stack may land; with no filters registered, everything passes.
 * After each change the registered listeners are called so views can redraw, and Refresh first
 * clears every container's selection.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Containers;
using Containers.Controllers;
using Containers.Models;
using Survival.Signals;
using Survival.Windows;

namespace Survival.Controllers
{
	public class SelectionManager
	{
		private readonly List<IActivity> _activities;
        private readonly ContainersFactory _factory;

        private readonly List<CellContainer> _containers = new List<CellContainer>();
		private readonly List<Action> _listeners = new List<Action>();
		private readonly List<Func<Cell, int, CellContainer, bool>> _filters = new List<Func<Cell, int, CellContainer, bool>>();
        private readonly List<Func<Cell, int, CellContainer, bool>> _putFilter = new List<Func<Cell, int, CellContainer, bool>>();

		public SelectionManager(List<IActivity> activities, ItemCrafted onItemCrafted, ContainersFactory factory)
		{
			_activities = activities;
            _factory = factory;
            onItemCrafted.Listen(Refresh);

			// Negating the comparison sorts by descending Priority; for example, 1, 5, 3 becomes
			// 5, 3, 1, so OnUse tries the highest first.
			_activities.Sort((a, b) => -a.Priority.CompareTo(b.Priority));
		}

		/// <summary>
		/// Containers are walked lazily in registration order, and SelectedContainer is set to each
		/// one visited. The walk stops at the first container with a selected cell, leaving that
		/// container set. With none selected, it ends on the last container.
		/// </summary>
		private Cell GetSelected() => _containers.Select(container =>
        { 
            SelectedContainer = container;
			return container.Selected();
        }).FirstOrDefault(c => c != null);

		public Cell Selected { get; private set; }
        public CellContainer SelectedContainer { get; private set; }

		/// <summary>
		/// The result is overwritten on each match, so this returns the last empty cell that passes
		/// the put filters, or null when none does.
		/// </summary>
		private Cell GetEmpty(Cell selected)
		{
			Cell result = null;

			foreach (var container in _containers)
			{
				var cells = container.Storage.Cells;
				for (var index = 0; index < cells.Length; index++)
				{
					if (!cells[index].IsEmpty())
					{
						continue;
					}

					if (PutFilter(selected, index, container))
					{
						result = cells[index];
					}
				}
			}

			return result;
		}

        /// <summary>
        /// Returns -1 when there is no selected container or no cell in it is flagged as selected.
        /// </summary>
        private int GetSelectedIndex()
		{
			int index = -1;
			if (SelectedContainer != null)
			{
				foreach (var cell in SelectedContainer.Storage.Cells)
				{
					index++;

					if (cell.Selected) {
						return index;
					}
				}
			}

			return -1;
		}

		public void Register(params IStorage[] storages)
		{
			foreach (var i in storages)
				_containers.Add(_factory.Cell(i));
		}

		public void Filter(Func<Cell, int, CellContainer, bool> filter)
		{
			_filters.Add(filter);
		}

		public void Unfilter(Func<Cell, int, CellContainer, bool> filter)
		{
			_filters.Remove(filter);
		}

		public void PutFilter(Func<Cell, int, CellContainer, bool> filter)
        {
            _putFilter.Add(filter);
        }

        public void PutUnfilter(Func<Cell, int, CellContainer, bool> filter)
        {
            _putFilter.Remove(filter);
        }

		public void Unregister(params IStorage[] storages)
		{
			foreach (var i in storages)
			{
				var item = Get(i);
				item.Deselect();
				_containers.Remove(item);
			}
		}

		public void Listen(params Action[] refresh)
		{
			_listeners.AddRange(refresh);
		}

		public void Unlisten(params Action[] refresh)
		{
			foreach (var i in refresh)
				_listeners.Remove(i);
		}

		/// <summary>
		/// Containers are matched by storage uid. Single throws when zero or several containers
		/// match, which includes unregistering an unknown storage.
		/// </summary>
		private CellContainer Get(IStorage storage) => _containers.Single(x => x.Storage.Uid == storage.Uid);

		public void OnClick(int index, IStorage storage)
		{
            var current = Get(storage);
            
            // A click the pick filters reject only clears the selection. With nothing selected,
            // the filter result is ignored.
            if (!Filter(Selected, index, current) && Selected != null)
            {
                Deselect();
                return;
            }
            
            if (Selected != null) {
            	Deselect();
            }

			var cell = GetSelected();

			if (cell == null || cell.Thing == null)
			{
				current.Select(index);
				Selected = GetSelected();
                SelectedContainer = current;
			}

			Redraw();
		}

		public bool OnDrag(int index, IStorage storage)
		{
			var current = Get(storage);

			if (!Filter(Selected, index, current))
			{
				Deselect();
                return false;
			}

			current.Deselect();

			var removeTo = storage.Cells[index];
			if (Selected != null)
			{
                // The target cell is checked with the source container; a rejection cancels the
                // drag and returns false.
                if (!PutFilter(removeTo, index, SelectedContainer))
                {
                    Deselect();
                    return false;
                }

                // Only the source storage is fired here, and the drag then ends with nothing
                // selected.
                current.SwapOrCombine(index, Selected);
				if (SelectedContainer != null)
					SelectedContainer.Storage.Fire();
				Deselect();
			}

			Redraw();
            return true;
        }

		public void OnUse()
		{
			var cell = GetSelected();
			if (cell != null)
			{
				foreach (var i in _activities)
				{
					// Only the first activity, in priority order, that reports itself actual for
					// the backpack screen acts.
					if (i.IsActual(ScreenState.Backpack))
					{
						i.Act();
						Redraw();
						break;
					}
				}
			}
		}

		public void OnSplit()
		{
            var cell = GetSelected();
			if (cell != null && cell.Quantity > 1)
			{
				var index = GetSelectedIndex();
				if (!Filter(Selected, index, SelectedContainer))
				{
					Deselect();
					return;
				}

				// Integer halving moves the smaller half: a stack of 5 keeps 3 and puts 2 into the
				// empty cell.
				var half = cell.Quantity / 2;
				var empty = GetEmpty(cell);

            	// With no free cell that passes the put filters, the stack stays as it is.
            	if (empty != null)
                {
                    cell.Remove(half);
                    empty.Put(cell.Thing, half);
                }
      		}

      		Refresh();
		}

		public void OnRemove()
		{
			var cell = GetSelected();

			if (cell != null && cell.Thing != null && cell.Thing.IsDesctructable)
			{
				cell.Reset();
				SelectedContainer.Storage.Fire();
			}

      		Refresh();
		}

		public void Deselect()
		{
			Selected = null;

            if(SelectedContainer != null)
            {
                SelectedContainer.Deselect();
                SelectedContainer = null;
            }

            Refresh();
		}

		private void Redraw()
		{
			foreach (var i in _listeners)
				i();
		}

		public void Refresh()
		{
			foreach (var item in _containers)
				item.Deselect();

			Redraw();
		}

		private bool PutFilter(Cell cell, int index, CellContainer container)
		{
			// An empty list accepts everything; otherwise one passing filter is enough.
			return _putFilter.Count == 0 || _putFilter.Any(
				filter => filter(cell, index, container)
			);
		}

		private bool Filter(Cell cell, int index, CellContainer container)
		{
			return _filters.Count == 0 || _filters.Any(
				filter => filter(cell, index, container)
			);
		}
	}
}
