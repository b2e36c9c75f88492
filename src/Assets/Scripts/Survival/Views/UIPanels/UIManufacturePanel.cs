/*
 * A station panel with two views: a recipe list and a crafting view with an output cell, timer and
 * progress slider. Listen caches the backpack storage, the recipe array and the selection
 * callback. OpenRecipiesPanel builds or reuses one recipe cell per recipe, marks whether each
 * recipe can be made from the backpack, and hides leftover cells. Refresh re-checks craftability
 * while the list is open. OpenCraftWindow switches to the crafting view and fills the output cell
 * from the recipe's first result. Listen must run before OpenRecipiesPanel and Refresh, which read
 * the cached recipes and storage.
 */
using Survival.Widgets.UI.Button;
using Survival.Widgets;
using UnityEngine;
using UnityEngine.UI;
using Containers;
using Survival.Models;
using System;
using InteractableInterface.Signals;
using DG.Tweening;
using Zenject;
using Survival.UIController;
using Things.Models;
using UnityEngine.EventSystems;

namespace Survival.Views.Panels
{
    public class UIManufacturePanel : UIStationAbstractPanel
    {
		[Header("----- Station Component -----")]
        [SerializeField]
        private GameObject _recipiesPanel;

		[SerializeField]
		private GameObject _stationPanel;

		
		[Header("----- Cells Setting -----")]

		[SerializeField]
		private GameObject _recieptIcon;

		[SerializeField]
		private UIDragItemCell _cellOutputPrefab;

		[SerializeField]
		private UIDragContainerDisplay _gridOutput;

		[SerializeField]
		private GridLayoutGroup _gridReciepts;

		[SerializeField]
		private ScrollRect _dragScroll;

		/// <summary>
		/// Pooled recipe cells, index-aligned with _recipies. The pool grows but never shrinks;
		/// extra cells are only hidden.
		/// </summary>
		private UIRecipieCell[] _stationRecipies;

		private string _currentRecipies;

		[Header("----- Other Setting ------")]

        [SerializeField]
        private UISimpleButton _reciepts;

		[SerializeField]
		private GameObject _videoButton;

		[SerializeField]
		private GameObject _noInternet;

		[SerializeField]
		private Text _timer;

        [SerializeField]
        private Slider _progress;

        [SerializeField]
        private UISimpleButton _speedUp;

        //--- Cache ---
        private IStorage _backpackStorage;
        private StationRecipe[] _recipies;
        private Action<int> _onRecieptSelect;

		//--- Zenject ---

		[Inject]
		private UpdateInterfaceTree _updateInterfaceTree;

		[Inject]
		private DiContainer _container;

        //--- Propety ---
        public bool RecipieWindowOpen => _recipiesPanel.activeSelf;

        public void Listen(string headerLable, IStorage backpackStorage, StationRecipe[] recipies, Action onRecipes, 
        Action onSpeedUp, Action onCollect, Action<int> onRecieptSelect, UIDragItem dragItem)
        {
            Listen(headerLable, onCollect, dragItem);

            _speedUp.Listen(onSpeedUp);
            _reciepts.Listen(onRecipes);

            _backpackStorage = backpackStorage;
            _recipies = recipies;
            _onRecieptSelect = onRecieptSelect;
        }

		public override void ContainerRegister()
		{
			base.ContainerRegister();

			// Base containers are registered first, then "Output" is added.
			_containers.Add("Output", new Container(_cellOutputPrefab, _gridOutput));
		}

        public override void Unlisten()
        {
            _speedUp.Unlisten();
            _reciepts.Unlisten();

            // Recipe cell listeners are removed before the base unlisten runs.
            UnlistenRecipies();

            base.Unlisten();
        }

        private void UnlistenRecipies()
        {
            if (_stationRecipies == null)
                return;

            foreach (var recipe in _stationRecipies)
            {
                if (recipe != null) {
                    recipe.Unlisten();
                }
            }
        }

        public void OpenRecipiesPanel()
        {
            _recipiesPanel.SetActive(true);
            _stationPanel.SetActive(false);

            // On the first open the pool is sized to the recipe count.
            if (_stationRecipies == null) {
                _stationRecipies = new UIRecipieCell[_recipies.Length];
            }

            // A longer recipe list enlarges the pool and keeps existing cells. For example, 3
            // cells and 5 recipes becomes 5 slots, two of them null, which the loop below
            // instantiates.
            if (_recipies.Length > _stationRecipies.Length) {
                Array.Resize(ref _stationRecipies, _recipies.Length);
            }

            var index = 0;
            foreach (var recipe in _recipies)
            {
                var recipieCell = _stationRecipies[index];
                if (recipieCell == null) {
                    // Only the first result defines the cell's uid, which is "Recipe" plus the
                    // item uid.
                    var result = recipe.Result[0];
                    var recipieObject = _container.InstantiatePrefab(_recieptIcon, _gridReciepts.transform);
					recipieCell = recipieObject.GetComponent<UIRecipieCell>();
					recipieCell.Set(recipe, recipe.CanCreate(_backpackStorage.Cells));
                    recipieCell.InteractableComponent.SetComponentUid("Recipe" + result.Thing.Uid);

                    // The index is copied because the loop variable is shared. Capturing it
                    // directly would make every cell report the final count.
                    var localIndex = index;
                    recipieCell.Listen(() => _onRecieptSelect(localIndex));
                }
                else
                {
					var result = recipe.Result[0];
					recipieCell.Set(recipe, recipe.CanCreate(_backpackStorage.Cells));
                    recipieCell.InteractableComponent.SetComponentUid("Recipe" + result.Thing.Uid);

                    var localIndex = index;
                    // Reused cells are listened again on every open, since Unlisten released them.
                    recipieCell.Listen(() => _onRecieptSelect(localIndex));

                    // The cell is reactivated because an earlier, shorter list may have hidden it.
                    recipieCell.gameObject.SetActive(true);
                }

                _stationRecipies[index] = recipieCell;

                index++;
            }

            // Cells beyond the current recipe count are hidden. For example, 5 cells and 3 recipes
            // hides cells 3 and 4.
            if (index < _stationRecipies.Length) {
                for(int i = index; i < _stationRecipies.Length; i++) {
                    var recipieCell = _stationRecipies[i];
                    recipieCell.gameObject.SetActive(false);
                }
            }
        }

        public void Refresh()
        {
            if (RecipieWindowOpen)
            {
                var index = 0;
                foreach(var recipe in _recipies) {
                    // Assumes the pool holds at least as many cells as _recipies, which
                    // OpenRecipiesPanel ensures for the same array.
                    _stationRecipies[index++].CanCreate(recipe.CanCreate(_backpackStorage.Cells));
                }
            }
        }

        public override void OpenCraftWindow(StationRecipe reciept)
        {
            _recipiesPanel.SetActive(false);
            _stationPanel.SetActive(true);

            // The base fill runs first; only the first output cell is handled here. A null recipe
            // leaves that cell unchanged.
            base.OpenCraftWindow(reciept);

			var container = GetConteiner("Output");
			var cell = container.Cells[0];
			var interactable = container.Interactable[0];

            if (reciept != null)
            {
				var ingredient = reciept.Result[0];

                cell.SetBackground(ingredient.Item.Icon, ingredient.Amount.ToString());
				// The "Output" prefix keeps this uid distinct from the "Recipe" uid of the same
				// item.
				interactable.SetComponentUid("Output" + ingredient.Thing.Uid);
            }
        }

        /// <summary>
        /// NoInternet and Internet swap between the video button and the offline notice.
        /// </summary>
        public void NoInternet()
        {
            _videoButton.SetActive(false);
            _noInternet.SetActive(true);
        }

        public void Internet()
        {
            _noInternet.SetActive(false);
            _videoButton.SetActive(true);
        }

        /// <summary>
        /// The time is formatted into the timer text, and progress goes straight to the slider.
        /// </summary>
        public void Set(long time, float progress)
        {
            _timer.text = Format(time);
            _progress.value = progress;
        }

        public void HideRecipiesButton()
        {
            _reciepts.gameObject.SetActive(false);
        }

        public void ShowRecipiesButton()
        {
            _reciepts.gameObject.SetActive(true);
        }
    }
}
