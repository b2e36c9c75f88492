/*
 * Displays an IStorage as a grid of pooled item cell widgets under this transform. Initialize must
 * run first: it stores the storage and activates one widget per slot, reusing inactive widgets
 * before instantiating and injecting new ones. Refresh copies each slot's icon, quantity and
 * selection into the widget at the same index. Listen gives each widget its index for click
 * callbacks.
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
	public class UIContainerDisplay : MonoBehaviour
	{
		[SerializeField] private UIItemCell _prefab;
		
		private IStorage _storage;
		
		[Inject] private DiContainer _di;


		public readonly List<UIItemCell> _cells = new List<UIItemCell>();
		private Transform _container;


		public void Initialize(IStorage storage)
		{
			_storage = storage;
			_container = transform;
			Build(storage.Length);
		}

		
		private void Build(int count)
		{
			// Every pooled widget is deactivated first so that Get can hand them out again.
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

		
		private UIItemCell Get()
		{
			// Returns the first inactive widget, or makes a new one when all are active.
			return _cells.FirstOrDefault(x => !x.gameObject.activeSelf) ?? Create();
		}
		
		
		private UIItemCell Create()
		{
			var cell = Instantiate(_prefab, _container, false).GetComponent<UIItemCell>();
			// New widgets are injected by Zenject so their [Inject] fields are filled.
			_di.InjectGameObject(cell.gameObject);
			_cells.Add(cell);
			return cell;
		}
		
		public void Refresh()
		{
			for (var i = 0; i < _storage.Cells.Length; i++)
			{
				var cell = _storage.Cells[i];
				// Widget i mirrors slot i. This depends on Build having activated at least as many
				// widgets as the storage has slots.
				var widget = _cells[i];
				if (cell.Thing == null)
				{
					widget.Clear();
					widget.Deselect();
				}
				else
				{
					widget.Set(cell.Thing.Icon, cell.Quantity.ToString());
					if (cell.Selected)
					{
						widget.Select();
					}
					else
					{
						widget.Deselect();
					}
				}
			}
		}

		
		
		public void Listen(Action<int> onClick)
		{
			// Every pooled widget is subscribed, including inactive ones, each with its own index.
			for (var i = 0; i < _cells.Count; i++)
			{
				_cells[i].Listen(i, onClick);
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
