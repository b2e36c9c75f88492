/*
 * Base panel for station windows that owns named cell containers, each made of a cell prefab, a
 * grid and the widgets created for a storage. A container is chosen by the first '.'-separated
 * segment of a storage Uid. Awake registers the containers, and Listen stores the drag item.
 * ContainerListen then creates one widget and one injected interactable component per storage
 * cell, and Refresh and OpenCraftWindow work on those widgets until ContainerUnlisten destroys
 * them. Any step that creates or shows cells fires UpdateInterfaceTree so the interface tree is
 * rebuilt.
 */
using System;
using System.Collections.Generic;
using Acme.Gui.Abstractions;
using Acme.Gui.Interfaces;
using Containers;
using InteractableInterface.Interfaces;
using InteractableInterface.StandartView;
using Survival.Widgets;
using Survival.Models;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Survival.Views.Panels
{
    public abstract class UIStationAbstractPanel : AbstractPanel
    {
        [SerializeField] protected UIDragItemCell _cellInputPrefab;

        [SerializeField] protected UIDragContainerDisplay _gridInput;

        [Header("----- Other Setting ------")] [SerializeField]
        private Text _headerLabel;

        [SerializeField] protected Text _timeLable;

        [SerializeField] protected UISimpleInteractableButton _advertise;

        [Inject] private DiContainer _di; 
        [Inject] private InteractableInterface.Signals.UpdateInterfaceTree _updateInterfaceTree;
        
        /// <summary>
        /// Keys are storage Uid prefixes; for example, a storage with Uid "Input.1" maps to the
        /// "Input" entry.
        /// </summary>
        protected Dictionary<string, Container> _containers = new Dictionary<string, Container>();
        private UIDragItem _dragItem;

        private void Awake()
        {
            ContainerRegister();
        }

        /// <summary>
        /// Subclasses override this to add more containers. Dictionary.Add throws on a repeated
        /// key, so "Input" can be registered only once.
        /// </summary>
        public virtual void ContainerRegister()
        {
            _containers.Add("Input",
                new Container(_cellInputPrefab,
                    _gridInput));
        }


        /// <summary>
        /// Must run before ContainerListen, because each widget there receives the drag item stored
        /// here.
        /// </summary>
        protected void Listen(string headerLable, Action onCollect, UIDragItem dragItem)
        {
           _dragItem = dragItem;
            _headerLabel.text = headerLable;
            _advertise.Listen(onCollect);
        }

        public void SetActiveCollect(bool active)
        {
            if (active)
            {
                _advertise.SetSpriteActive();
            }
            else
            {
                _advertise.SetSpriteDeactive();               
            }
        }
 
        /// <summary>
        /// For each input cell, an ingredient at the same index shows the cell with its icon and
        /// amount and sets its interactable uid to "Input" plus the ingredient's uid. Cells past
        /// the recipe, or every cell when reciept is null, are hidden. For example, two ingredients
        /// and four cells show cells 0 and 1 and hide 2 and 3. The Input cells must already exist
        /// from ContainerListen.
        /// </summary>
        public virtual void OpenCraftWindow(StationRecipe reciept)
        {
            var inputContainer = GetConteiner("Input");
            for (var i = 0; i < inputContainer.Cells.Length; i++)
            {
                var cell = inputContainer.Cells[i];
                var interactable = inputContainer.Interactable[i];
                if (reciept != null && i < reciept.Consume.Length)
                {
                    var ingredient = reciept.Consume[i];
                    if (!cell.gameObject.activeSelf)
                        cell.gameObject.SetActive(true);
                    Debug.Log("[Station] Set background");
                    cell.SetBackground(ingredient.Item.Icon, ingredient.Amount.ToString());
                    interactable.SetComponentUid("Input" + ingredient.Thing.Uid);
                }
                else
                    cell.gameObject.SetActive(false);
            }
            _updateInterfaceTree.Fire();
        }

        public override void Unlisten()
        {
            _advertise.Unlisten();
        }

        public virtual void Refresh(IStorage storage)
        {
            // RemoveEmptyEntries skips leading dots, so ".Output.2" still selects "Output".
            var uid = storage.Uid.Split(new[] {'.'}, StringSplitOptions.RemoveEmptyEntries)[0];
            var container = GetConteiner(uid);
            // Returns quietly for an unknown prefix or a container whose cells are not built or
            // were torn down.
            if (container == null || container.Cells == null) return;
            
            // Stops at the shorter of the two arrays, so a size mismatch only leaves the extra
            // widgets untouched.
            for (var i = 0; i < storage.Cells.Length && i < container.Cells.Length; i++)
            {
                Refresh(storage.Cells[i], container.Cells[i]);
            }
        }

        /// <summary>
        /// An empty cell clears its widget. Otherwise the widget shows the icon and quantity and
        /// mirrors the cell's selection state.
        /// </summary>
        private static void Refresh(Containers.Models.Cell cell, UIDragItemCell widget)
        {
            if (cell.Thing == null)
            {
                widget.Clear();
                return;
            }

            widget.Set(cell.Thing.Icon,
                cell.Quantity.ToString());
            if (cell.Selected)
                widget.Select();
            else
                widget.Deselect();
        }

        public virtual void Set(long time)
        {
            _timeLable.text = Format(time);
        }

        /// <summary>
        /// Time is in seconds. 45 shows "45", 125 shows "2:05" and 600 shows "10:00", because
        /// seconds under 10 get a leading zero once minutes are shown.
        /// </summary>
        protected virtual string Format(long time)
        {
            var minutes = time / 60;
            var seconds = time % 60;
            if (minutes == 0)
                return seconds.ToString();
            return minutes + ":" + (seconds < 10 ? "0" + seconds : seconds.ToString());
        }





        public virtual void ContainerListen(Action<int, IStorage> onClick, Action<int, IStorage> onDrag, IStorage storage)
        {
            // Without RemoveEmptyEntries, the container is always the text before the first '.'.
            var uid = storage.Uid.Split('.')[0];
            var container = GetConteiner(uid);
            var size = storage.Cells.Length;
            // The arrays are replaced here, and the previously created cell objects are destroyed
            // only by ContainerUnlisten.
            container.Cells = new UIDragItemCell[size];
            container.Interactable = new IInteractableComponent[size];
            for (var i = 0; i < size; i++)
            {
                // A per-iteration copy, passed to the widget as its cell index.
                var index = i;
                var cell = UnityEngine.Object.Instantiate(container.CellPrefab, container.CellsGrid.transform);
                var widget = cell.GetComponent<UIDragItemCell>();
                IInteractableComponent component;
                // Cells of the "Output" container get the output interactable, and those of every
                // other container get the input one.
                if (uid == "Output")
                {
                    component = cell.gameObject.AddComponent<InteractableComponentStationOutput>();
                }
                else
                {
                    component = cell.gameObject.AddComponent<InteractableComponentStationInput>();
                }

                // The component is added at runtime, so its injected fields are filled here.
                _di.Inject(component);
                // The uid starts as the cell index. OpenCraftWindow later overwrites it for Input
                // cells that show an ingredient.
                component.SetComponentUid(i.ToString());    
                
                widget.Listen(index, onClick, onDrag, _dragItem, storage);   
                container.Cells[i] = widget;
                container.Interactable[i] = component;
            }
             
            _updateInterfaceTree.Fire();
        }

        public virtual void ContainerUnlisten(IStorage storage)
        {
            var uid = storage.Uid.Split(new[] {'.'}, StringSplitOptions.RemoveEmptyEntries)[0];
            var container = GetConteiner(uid);
            // Expects Cells to have been built by ContainerListen for this storage.
            foreach (var cell in container.Cells)
            {
                cell.Unlisten();
                UnityEngine.Object.Destroy(cell.gameObject);
            }

            // Clearing Cells makes Refresh return early until the container is listened again.
            container.Cells = null;
        }
        
       /// <summary>
       /// Returns null for an unregistered uid instead of throwing.
       /// </summary>
       protected Container GetConteiner(string uid)
        {
            if (!_containers.ContainsKey(uid)) 
                return null;
            return _containers[uid];
        }

        /// <summary>
        /// Groups the prefab and grid set at registration with the widget and interactable arrays
        /// filled by ContainerListen, where index i in both arrays is storage cell i.
        /// </summary>
        protected class Container
        {
            public UIDragItemCell CellPrefab;
            public UIDragItemCell[] Cells;
            public IInteractableComponent[] Interactable;
            public UIDragContainerDisplay CellsGrid;

            Container()
            {
            }

            public Container(UIDragItemCell cellPrefab, UIDragContainerDisplay cellsGrid)
            {
                CellPrefab = cellPrefab;
                CellsGrid = cellsGrid;
            }
        }
    }
}
