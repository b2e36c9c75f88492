/*
 * Manages the recipe list panel. The constructor keeps only visible recipes, sorted by Order.
 * Listen hands them to the view, clears the selection and focuses the recipe that FocusOnRecipie
 * found, if any. A slot selection is ignored while the IsCrafting observer is true; otherwise the
 * slot is highlighted and its recipe fired through RecipeSelect.
 */
using System.Collections.Generic;
using System.Linq;
using Acme.Cloud.DataService.Interfaces;
using Acme.Gui.Interfaces;
using JetBrains.Annotations;
using Observer;
using Observer.Interfaces;
using Save.Models;
using Spreadsheets.Stepables;
using Survival.Controllers;
using Survival.Interfaces;
using Survival.Signals;
using Survival.Views.Panels;
using Things.Models;
using Zenject;

namespace Survival.Windows.Panels
{
    public class RecipesManager : ICrafting, IPanel
    {
        private readonly UIRecipesPanel _view;
        private readonly RecipeSelect _onSelect;
        private readonly SaveGameManager _saveGame;
        private readonly ObserverManager _observerManager;
        private readonly List<Recipe> _recipes;
        private readonly PlayerJson _player;
        private IObserver<bool> _isCrafting;
        /// <summary>
        /// Pending focus index, where -1 means none; Listen resets it to -1 after using it, so a
        /// focus applies once.
        /// </summary>
        private int _index = -1;

        public RecipesManager(UIRecipesPanel view,
            Items items,
            RecipeSelect onSelect,
            SaveGameManager saveGame, ObserverManager observerManager)
        {
            _onSelect = onSelect;
            _saveGame = saveGame;
            _observerManager = observerManager;
            var list = items.Recipes.Where(recipe => recipe.IsVisible);
            _recipes = list.ToList();
            _recipes.Sort((a, b) => a.Order.CompareTo(b.Order));
            _view = view;
            _isCrafting = _observerManager.GetObserver<bool>("IsCrafting");
        }

        public string Uid => "Recipes";

        public void Attach(UnityEngine.Transform parent)
        {
            _view.Attach(parent);
        }

        public void Detach()
        {
            _view.Detach();
        }

        public void Listen()
        {
            _view.Listen(OnSlot, OnReset);
            _view.SetRecipes(_recipes);
            _view.Deselect();
            if (_index != -1)
            {
                _view.FocusElement(_index);
                _index = -1;
            }
        }

        public void Unlisten()
        {
            _view.Unlisten();
        }

        private void OnSlot(int index)
        {
            if (_isCrafting.Value) return;
            _view.Select(index);
            _onSelect.Fire(_recipes[index]);
        }

        private void OnReset()
        {
        }

        /// <summary>
        /// Stores the index of the recipe with this Uid for the next Listen. Null or empty clears
        /// it, and an unknown Uid makes FindIndex return -1, which Listen treats as no focus.
        /// </summary>
        public void FocusOnRecipie(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                _index = -1;
                return;
            }
            _index = _recipes.FindIndex(f => f.Uid == value);
        }
    }
}
