/*
 * Shows an IStorage as pooled draggable item cells. Initialize stores the storage and activates
 * one cell per slot, reusing inactive cells before instantiating and injecting new prefabs.
 * Refresh copies each slot's icon, quantity and selection into the cell at the same index, and
 * sets the item name on any InventoryObjectDescription the cell carries. Listen gives each cell
 * its index, the click and drag callbacks, the shared drag item and the storage, so handlers can
 * tell which storage an action came from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acme.Helpers;
using Containers;
using UnityEngine;
using Zenject;

namespace Survival.Widgets
{
	public class UIDragContainerDisplay : MonoBehaviour
	{
		[SerializeField] private UIDragItemCell _prefab;
		
		private IStorage _storage;
		
		[Inject] private DiContainer _di;


		public readonly List<UIDragItemCell> _cells = new List<UIDragItemCell>();
		private Transform _container;


		public void Initialize(IStorage storage)
		{
			_storage = storage;
			_container = transform;
			Build(storage.Length);
		}

		
		private void Build(int count)
		{
			// Every cell is deactivated first so that Get can reuse them in order.
			foreach (var cell in _cells)
			{
				GameObjectHelpers.Deactivate(cell);
			}

			for (var i = 0; i < count; i++)
			{
				var cell = Get();
				cell.Clear();
				GameObjectHelpers.Activate(cell);
			}
		}

		
		private UIDragItemCell Get()
		{
			return _cells.FirstOrDefault(x => !x.gameObject.activeSelf) ?? Create();
		}
		
		
		private UIDragItemCell Create()
		{
			// New cells are instantiated under this transform and injected by Zenject before being
			// added to the pool.
			var cell = Instantiate(_prefab, _container, false).GetComponent<UIDragItemCell>();
			_di.InjectGameObject(cell.gameObject);
			_cells.Add(cell);
			return cell;
		}
		
		public void Refresh()
		{
			for (var i = 0; i < _storage.Cells.Length; i++)
			{
				var cell = _storage.Cells[i];
				// Empty slots are only cleared; their selection highlight is not changed here.
				if (cell.Thing == null)
				{
					_cells[i].Clear();
				}
				else
				{
					_cells[i].Set(cell.Thing.Icon, cell.Quantity.ToString());
					var description = _cells[i].GetComponent<InteractableDescription.Views.InventoryObjectDescription>();
					// The description component is optional; when present it gets the item's uid
					// string as the name.
					if (description != null) description.SetItemName(cell.Thing.Uid.Uid);
					if (cell.Selected)
					{
						_cells[i].Select();
					}
					else
					{
						_cells[i].Deselect();
					}
				}
			}
		}

		
		
		public void Listen(Action<int, IStorage> onClick, Action<int, IStorage> onDrag, UIDragItem dragItem)
		{
			// Every pooled cell is subscribed, including inactive ones, and each gets the storage
			// so a drag handler knows its source.
			for (var i = 0; i < _cells.Count; i++)
			{
				_cells[i].Listen(i, onClick, onDrag, dragItem, _storage);
			}
		}

		
		public void Unlisten()
		{
			foreach (var cell in _cells)
			{
				cell.Unlisten();
			}
		}
		
	}
}
