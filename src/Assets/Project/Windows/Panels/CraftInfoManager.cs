/*
 * Shows the selected crafting recipe with its ingredients, tool and craft button, and crafts it
 * through the crafting queue. A RecipeSelect signal feeds SetRecipe, which fills the panel and
 * then calls RefreshButton to choose which button or label to show. A crafting flag, exposed
 * through an observable registered with the observer manager, blocks recipe changes between the
 * panel's craft-start callback and the end of OnCraft. A successful craft applies the recipe to
 * the queue, puts the result on the belt, fires statistics, analytics and tutorial events, and
 * then reloads the same recipe to update the counts.
 */
using System;
using System.Collections.Generic;
using Acme.Analytics;
using Acme.Gui.Controllers;
using Acme.Gui.Signals;
using Acme.Localization.Controllers;
using Containers.Controllers;
using Observer;
using Observer.Models;
using Save.Models;
using Statistics.Signals;
using Survival.Controllers;
using Survival.Interfaces;
using Survival.Signals;
using Survival.Views.Panels;
using System.Linq;
using Things;
using Things.Enums;
using Things.Models;
using UnityEngine;
using Zenject;

namespace Survival.Windows.Panels
{
    public class CraftInfoManager : ICrafting
    {
        /// <summary>
        /// Holds the window-open signal used to switch to the backpack window.
        /// </summary>
        public class Transitions
        {
            public readonly OpenSignal<BackpackManager, string> Backpack;

            public Transitions(WindowsController window)
            {
                Backpack = window.Window<BackpackManager, string>();
            }
        }

        readonly UICraftInfoPanel _panel;
        readonly Items _db;
        readonly CraftingQueue _queue;
        readonly StackContainer _inventory;
        readonly HudBeltManager _beltManager;
        readonly ObserverManager _observerManager;
        readonly EventMessage _eventMessage;

        readonly LocalizationManager _localization;
        readonly RecipeSelect _onSelect;
        readonly StatisticsInc _statisticsInc;
        readonly PlayerManager _playerManager;
        readonly AnalyticsManager _analytics;
        readonly Transitions _transitions;
        readonly ItemCrafted _onItemCrafted;

        Recipe _selected;
        /// <summary>
        /// Number of items per craft; it stays 1 within this class, so each craft applies one unit
        /// of the recipe.
        /// </summary>
        int _quantity = 1;
        /// <summary>
        /// Player save data, fetched in Listen; RefreshButton and OnCraft read it.
        /// </summary>
        PlayerJson _player;

        /// <summary>
        /// Crafting flag published to the observer manager under "IsCrafting", so others can watch
        /// it; _isCrafting reads and writes through it.
        /// </summary>
        readonly Observable<bool> _observerIsCrafting = new Observable<bool>("IsCrafting", true);
        private bool _isCrafting { get{ return _observerIsCrafting.Value; } set{ _observerIsCrafting.SetValue(value); } }

        public CraftInfoManager(UICraftInfoPanel panel, Items db, AnalyticsManager analytics, CraftingQueue queue, StackContainer inventory, LocalizationManager localization, RecipeSelect onSelect, StatisticsInc statisticsInc, PlayerManager playerManager, Transitions transitions, HudBeltManager beltManager, ObserverManager observerManager, EventMessage eventMessage, ItemCrafted onItemCrafted)
        {
            _analytics = analytics;
            _queue = queue;
            _inventory = inventory;
            _localization = localization;
            _onSelect = onSelect;
			_statisticsInc = statisticsInc;
            _playerManager = playerManager;

            _panel = panel;
            _db = db;
            _transitions = transitions;
            _beltManager = beltManager;
            _observerManager = observerManager;
            _eventMessage = eventMessage;
            _onItemCrafted = onItemCrafted;

            // The observable is registered once, in the constructor, by reference.
            _observerManager.RegisterObservable<bool>(ref _observerIsCrafting);
        }

        public string Uid => "CraftInfo";

        public void Attach(Transform parent)
        {
            _panel.Attach(parent);
        }

        public void Detach()
        {
            _panel.Detach();
        }

        public void Listen()
        {
            _panel.Listen(OnCraftStart, OnCraft, OnInventory, RefreshButton);
            _onSelect.Listen(SetRecipe);
            _onItemCrafted.Listen(OnItemCrafted);
            // Clears the selection on every open, so the button starts disabled until a recipe
            // arrives.
            _panel.Deselect();
            _selected = null;
            RefreshButton();

            _player = _playerManager.GetPlayerJson();
        }

        public void Unlisten()
        {
            _panel.Unlisten();
            _onItemCrafted.Unlisten(OnItemCrafted);
            _onSelect.Unlisten(SetRecipe);
        }

        void OnCraftStart()
        {
            _isCrafting = true;
        }

        void OnItemCrafted()
        {
            // Reads _selected, so a recipe must have been chosen before the crafted signal
            // arrives.
            _beltManager.OnBelt(_selected.Result.Item);
        }

        void OnInventory()
        {
            _transitions.Backpack.Fire("InventoryInfo");
        }

        /// <summary>
        /// Checks are ordered and the first match wins: no recipe, player level too low, no room
        /// for the result, a tool the player already owns, and otherwise the craft button is
        /// enabled when the queue accepts one craft.
        /// </summary>
        void RefreshButton()
        {
            if(_selected == null)
            {
                _panel.SetCraft(false);
                _panel.SetLabel(false);
                return;
            }

            if(_player.Level < _selected.Level)
            {
                // The level shown is the recipe's Level plus one.
                _panel.SetLevel(_selected.Level + 1);
            }
            else if(!_inventory.IsEnoughSpace(_selected.Result.Thing, _selected.Result.Amount))
            {
                _panel.SetInventoryButton();
            }
            else if(_selected.Result.Item.Kind == ThingClass.Tools && _inventory.Contains(_selected.Result.Thing))
            {
                _panel.SetCraft(false);
                _panel.SetLabel(true);
            }
            else
            {
                _panel.SetCraft(_queue.Check(_selected, 1));
                _panel.SetLabel(false);
            }
        }

        bool OnCraft()
        {
            // Refuses an invalid quantity, a missing recipe or a recipe the queue cannot make, and
            // returns false with nothing changed.
            if(_quantity < 1 || _selected == null || !_queue.Check(_selected, _quantity))
                return false;

            if(CheckForUnique())
            {
                // A unique tool that is already owned clears the selection and the crafting flag
                // instead of crafting.
                D.Log("Unique");
                _selected = null;
                _isCrafting = false;
                return false;
            }

            _queue.Apply(_selected, _quantity);

            _beltManager.OnBelt(_selected.Result.Item);

            // Empty ingredient slots are left out of the analytics data. ToDictionary needs the
            // remaining Uids to be distinct.
            var ingredients = _selected.Ingredients.Where(ingredient => !string.IsNullOrEmpty(ingredient.Thing.Uid));

            var data = new Dictionary<string, object>()
            {
                {"type", _selected.Kind.ToString()},
                {"item", _selected.Uid},
                {"quantity", _quantity.ToString()},
                {"ingredients", ingredients.ToDictionary(t => t.Thing.Uid, t=> t.Amount.ToString())}
            };

			_statisticsInc.Fire($"craft.item.{_selected.Uid}");
            
            // Before the tutorial is done, crafting these recipes finishes the matching
            // "Craft{Uid}" event; Bonfire also starts the "CookFish" event.
            if(!_player.IsDoneTutorial)
            {
                if(_selected.Uid == "WoodenSpear" || _selected.Uid == "Fishingrod" || _selected.Uid == "RainCatcher")
                {
                    _eventMessage.Fire($"Craft{_selected.Uid}", EventMessageType.Finish);
                }
                if(_selected.Uid == "Bonfire")
                {
                    _eventMessage.Fire($"Craft{_selected.Uid}", EventMessageType.Finish);
                    _eventMessage.Fire("CookFish", EventMessageType.Start);
                }
            }

            _analytics.Event("game.craft.item", data);
            // Clears the flag before SetRecipe, which would otherwise return early, so the panel
            // reloads counts after the ingredients were used.
            _isCrafting = false;
            SetRecipe(_selected);
            return true;
        }

        private bool CheckForUnique()
        {
            return _selected.Result.Item.Kind == ThingClass.Tools && _inventory.Contains(_selected.Result.Thing);
        }

        void SetRecipe(Recipe recipe)
        {
            if(_isCrafting)
                return;
            // Builds one icon per ingredient, with null for an empty slot so positions stay fixed,
            // plus one last entry for the first tool or null. For example, ingredients [Wood,
            // empty] and no tools give [Wood icon, null, null].
            var sprites = new List<UICraftInfoPanel.Icon>();
            _selected = recipe;
            foreach(var ingredient in recipe.Ingredients)
            {
                if(string.IsNullOrEmpty(ingredient.Thing.Uid))
                {
                    sprites.Add(null);
                }
                else
                {
                    sprites.Add(new UICraftInfoPanel.Icon{Sprite = _db.Get(ingredient.Thing).Icon, Require = ingredient.Amount, Total = _inventory.Count(ingredient.Thing)});
                }
            }
            if(recipe.Tools.Length > 0)
            {
                sprites.Add(new UICraftInfoPanel.Icon{Sprite = _db.Get(recipe.Tools[0]).Icon, Require = 1, Total = _inventory.Count(recipe.Tools[0])});
            }
            else
            {
                sprites.Add(null);
            }
            _panel.SetInfo(_localization.Get(recipe.Uid, "Name"), _localization.Get(recipe.Uid, "Description"), recipe.Icon, sprites.ToArray());
            RefreshButton();
        }
    }
}
