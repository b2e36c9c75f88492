/*
 * Displays the backpack and belt containers, the coin count, and the use, split and remove
 * buttons. It also attaches two interactable components to every cell so the interface tree can
 * address each cell by a uid. SetInventory and SetBelt must run before Awake builds those
 * components, because the cell loops read the storages. A cell's uid follows the item it holds and
 * falls back to the cell index when the cell is empty. Refresh re-derives the uids after the
 * contents change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acme.Gui.Abstractions;
using Containers;
using Other;
using Survival.Widgets;
using UnityEngine;
using UnityEngine.UI;
using Zenject;


namespace Survival.Views.Panels
{
	public class UIInventoryPanel : AbstractPanel
	{
		[SerializeField] private UIDragContainerDisplay _inventory;
		[SerializeField] private UIDragContainerDisplay _belt;
		[SerializeField] private Text _dublon;
		[SerializeField] private Widgets.UI.Button.UISimpleButton _use;
		[SerializeField] private Widgets.UI.Button.UISimpleButton _split;
		[SerializeField] private Widgets.UI.Button.UISimpleButton _remove;
		[SerializeField] private UIElementHighlight _useButton;
		[SerializeField] private UIElementHighlight _splitButton;
		[SerializeField] private UIElementHighlight _removeButton;
		[SerializeField] private Text _inventoryFull;

        /// <summary>
        /// The selector is moved into this panel on Awake.
        /// </summary>
        [Inject] InteractableSelecterInventory _selecterInventory;
        [Inject] InteractableInterface.Signals.UpdateInterfaceTree _interfaceTree;
        [Inject] DiContainer _di;

		private IStorage _inventoryStorage;
        private IStorage _beltStorage;


        /// <summary>
        /// One entry per inventory cell, in cell order. RefreshInteractable pairs these lists with
        /// the storage cells by index.
        /// </summary>
        private List<InteractableInterface.StandartView.InteractableComponentInventory> _interactableList = new List<InteractableInterface.StandartView.InteractableComponentInventory>();
        private List<InteractableInterface.StandartView.InteractableComponent> _inventorySimple = new List<InteractableInterface.StandartView.InteractableComponent>();        
        private List<InteractableInterface.StandartView.InteractableComponent> _beltSimple = new List<InteractableInterface.StandartView.InteractableComponent>();        
                

        private void Awake()
        {
            _selecterInventory.transform.SetParent(transform, false);
            // As the last sibling, the selector renders above the cells.
            _selecterInventory.transform.SetAsLastSibling();

            InitializeInteractableInventory();
            InitializeInteractableBelt();
            _interfaceTree.Fire();
        }

        public void SetBlink(bool cond, int index)
		{
            // index is an inventory cell index and must be within the view's cell list.
            _inventory._cells[index].SetBlink(cond);
        }

        private void InitializeInteractableInventory()
        {
            var cellCount = _inventory._cells.Count;

            for (var i = 0; i < cellCount; i++)
            {
                var cell = _inventory._cells[i];
                // The inventory interactable targets the second belt cell. Its uid is ToBelt plus
                // the item uid, or ToBelt plus the index when the cell is empty.
                var interactable = cell.gameObject.AddComponent<InteractableInterface.StandartView.InteractableComponentInventory>();
                var cellStorage = _inventoryStorage.Cells[i];
                var uid = cellStorage.Thing != null ? string.Format("ToBelt{0}", cellStorage.Thing.Uid.Uid) : string.Format("ToBelt{0}", i);
                interactable.Set(uid, _belt._cells[1].transform);
                // Dropping this cell onto any belt cell acts as a click on the interactable and
                // clears its selection. Drops anywhere else do nothing here.
                cell.ListenEndDrag(interactable.OnStart,
                    obj =>
                    {
                        if (_belt._cells.Any(f => f.gameObject == obj))
                        {
                            interactable.OnClick();
                            interactable.Deselect();
                            interactable.IsSelected = false;
                        }

                    });

                _di.Inject(interactable);

                _interactableList.Add(interactable);





                // A second, plain interactable on the same cell carries the bare item uid or
                // index, for example 3 for an empty fourth cell.
                var interactableSimple = cell.gameObject.AddComponent<InteractableInterface.StandartView.InteractableComponent>();
                uid = cellStorage.Thing != null ? cellStorage.Thing.Uid.Uid : i.ToString();
                interactableSimple.SetComponentUid(uid);
                _di.Inject(interactableSimple);

                _inventorySimple.Add(interactableSimple);

            }
         
        }

        private void InitializeInteractableBelt()
        {
            var cellCount = _belt._cells.Count;

            for (var i = 0; i < cellCount; i++)
            {
                var cell = _belt._cells[i];                
                var interactable = cell.gameObject.AddComponent<InteractableInterface.StandartView.InteractableComponentInventory>();                
                // Belt interactables keep a fixed uid of inventory plus the index, which Refresh
                // never changes. They also point to the second belt cell.
                interactable.Set(string.Format("inventory{0}", i), _belt._cells[1].transform);                
                _di.Inject(interactable);

                var interactableSimple = cell.gameObject.AddComponent<InteractableInterface.StandartView.InteractableComponent>();
                var cellStorage = _beltStorage.Cells[i];
                var uid = cellStorage.Thing != null ? cellStorage.Thing.Uid.Uid : i.ToString();
                interactableSimple.SetComponentUid(uid);
                _di.Inject(interactableSimple);

                _beltSimple.Add(interactableSimple);
            }

           

        }


        public void SetInventory(IStorage storage)
		{
            // The storage is kept so the cell loops and RefreshInteractable can read each cell's
            // item by index.
            _inventoryStorage = storage;
            _inventory.Initialize(storage);
		}

		public void SetBelt(IStorage storage)
		{
            _beltStorage = storage;
            _belt.Initialize(storage);
        }

		public void Listen(Action<int, IStorage> onInventory, Action<int, IStorage> onInventoryDrag, Action<int, IStorage> onBelt, Action<int, IStorage> onBeltDrag, Action onUse, Action onSplit, Action onRemove, UIDragItem dragItem)
		{
			_inventory.Listen(onInventory, onInventoryDrag, dragItem);
			_belt.Listen(onBelt, onBeltDrag, dragItem);
            
            _use.Listen(onUse);
			_split.Listen(onSplit);
			_remove.Listen(onRemove);
		}

		public override void Unlisten()
		{
			_inventory.Unlisten();
			_belt.Unlisten();
			_use.Unlisten();
			_split.Unlisten();
			_remove.Unlisten();
		}

		public void SetDublon(int count)
		{
			_dublon.text = count.ToString();
		}

		/// <summary>
		/// Both containers are redrawn first, then the cell uids are re-derived from their new
		/// contents.
		/// </summary>
		public void Refresh()
		{
			_belt.Refresh();
			_inventory.Refresh();

            RefreshInteractable();
        }




        private void RefreshInteractable()
        {
            var count = _interactableList.Count;
            for (int i = 0; i < count; i++)
            {
                var cellStorage = _inventoryStorage.Cells[i];
                var uid = cellStorage.Thing != null ? cellStorage.Thing.Uid.Uid : i.ToString();
                // Uses the same ToBelt scheme as setup, so an item with uid A now in cell 2 gives
                // that cell ToBeltA.
                _interactableList[i].Set(string.Format("ToBelt{0}", uid), _belt._cells[1].transform);
                _inventorySimple[i].SetComponentUid(uid);
            }


            count = _beltSimple.Count;
            for (int i = 0; i < count; i++)
            {
                var cellStorage = _beltStorage.Cells[i];
                var uid = cellStorage.Thing != null ? cellStorage.Thing.Uid.Uid : i.ToString();                
                _beltSimple[i].SetComponentUid(uid);
            }
            // Fired once after both loops, so listeners see all the new uids together.
            _interfaceTree.Fire();
        }





        public void SetUse(bool actual)
		{
			if (actual) _useButton.SetHighlight();
			else _useButton.SetDefault();
		}

		public void SetSplit(bool actual)
		{
			if (actual) _splitButton.SetHighlight();
			else _splitButton.SetDefault();
		}
		
		public void SetRemove(bool actual)
		{
			if (actual) _removeButton.SetHighlight();
			else _removeButton.SetDefault();
		}
		
		public void Deselect()
		{
			_useButton.SetDefault();
			_splitButton.SetDefault();
			_removeButton.SetDefault();
		}

		public bool IsActive()
		{
			return gameObject.activeSelf;
		}

		public void ShowInventoryFull(bool cond)
		{
			// The object is toggled only on a change, because Step calls this every step.
			if(_inventoryFull.gameObject.activeSelf != cond)
				_inventoryFull.gameObject.SetActive(cond);

		}
	}
}
