/*
 * Reward window for a finished map event. Open stores the event by uid. Listen then rolls an
 * amount for each reward item and shows it in the matching slot. Take puts every reward into the
 * stack container, finishes the event, saves the player and goes back. Double first plays a
 * rewarded video, then doubles the amounts before taking. Open must run before Listen, because
 * Listen reads the stored event.
 */
using System.Collections.Generic;
using System.Linq;
using Acme.Advertising;
using Acme.Advertising.Enums;
using Acme.Analytics;
using Acme.Gui.Abstractions;
using Acme.Gui.Interfaces;
using Acme.Gui.Signals;
using Containers.Controllers;
using Survival.Controllers;
using Survival.MapEvents;
using Survival.Signals;
using Survival.Views.UIPanels;
using Things.Models;
using UnityEngine;

namespace Survival.Map
{
    public class EventRewardManager : AbstractWindowManager, IOpen<string>
    {
        private readonly UIRewardView _view;
        private readonly MapEventsManager _eventsManager;
        private readonly PlayerManager _playerManager;
        private readonly PaidAdvertise _videoProvider;
        private readonly AnalyticsManager _analytics;
        private readonly Items _itemsDb;
        private readonly StackContainer _container;
        private readonly OnBack _onBack;
        private readonly AnalyticsManager _analyticsManager;

        /// <summary>
        /// Rewards rolled by the last Listen call; Take and Double both work on this list.
        /// </summary>
        private List<Ingredient> _rewards = new List<Ingredient>();
        private EventData _currentEvent;

        public EventRewardManager(
            UIRewardView view,
            MapEventsManager eventsManager,
            PlayerManager playerManager,
            PaidAdvertise videoProvider,
            AnalyticsManager analytics,
            Items itemsDB, 
            StackContainer container, 
            OnBack onBack,
            AnalyticsManager analyticsManager) : base(view)
        {
            _eventsManager = eventsManager;
            _playerManager = playerManager;
            _videoProvider = videoProvider;
            _analytics = analytics;
            _itemsDb = itemsDB;
            _container = container;
            _onBack = onBack;
            _analyticsManager = analyticsManager;
            _view = view;
            // The rewarded video is preloaded when the window manager is built, so it can be ready
            // when Double is pressed.
            _videoProvider.Preload(Advertise.RewardDublon);
        }

        public override void Listen()
        {
            // The list is rebuilt on every Listen, so reopening the window rolls new amounts.
            _rewards.Clear();
            int index = 0;
            foreach (string item in _currentEvent.Rewards)
            {
                Item itemData = _itemsDb.Get(item);
                // Every reward gets at least 1. The amount is capped at the item's stack size: a
                // roll of 2 gives 3, which a stack size of 2 cuts down to 2.
                int amount = 1 + _eventsManager.GetRandomAmount();
                amount = Mathf.Min(amount, itemData.StackSize);
                _rewards.Add(new Ingredient {Thing = new ThingType(item), Item = itemData, Amount = amount});
                _view.SetReward(index++, itemData.Icon, amount.ToString());
            }

            _view.Listen(OnTake, OnDouble);
            _view.SetDublon(_playerManager.GetPlayerJson().Dublon);
        }

        public override void Unlisten()
        {
            _view.Unlisten();
        }

        /// <summary>
        /// The amounts change only in the completion callback of the video.
        /// </summary>
        private void OnDouble()
        {
            _videoProvider.Show(Advertise.RewardDublon, OnVideoComplete);
        }

        private void OnVideoComplete(AdvertiseResult result)
        {
            // Any result other than Successfully leaves the rewards unchanged and the window open.
            if (result != AdvertiseResult.Successfully)
                return;

            int index = 0;
            foreach (Ingredient ingredient in _rewards)
            {
                // Doubling keeps the stack-size cap: 3 becomes 6, but with a stack size of 5 it
                // stays at 5. The slot labels are refreshed before the rewards are taken.
                ingredient.Amount = Mathf.Min(ingredient.Amount * 2, ingredient.Item.StackSize);
                _view.SetReward(index++, ingredient.Item.Icon, ingredient.Amount.ToString());
            }
            
            _analyticsManager.Event("map.islands.double");
            OnTake();
        }

        private void OnTake()
        {
            foreach (Ingredient reward in _rewards)
            {
                // Each reward goes into the container as its item type and rolled amount.
                _container.Put(reward.Thing, reward.Amount);
            }

            // The event is marked finished before saving, so the saved player data includes both
            // the new items and the finished state.
            _eventsManager.FinishEvent(_currentEvent.Uid);
            _playerManager.Save();
            
            var paramEvent = new Dictionary<string, object>() { { "name", _currentEvent.Uid } };
            _analyticsManager.Event("map.islands.done", paramEvent);
            _onBack.Fire();
        }

        /// <summary>
        /// Only stores the event; the rewards are built later in Listen.
        /// </summary>
        public void Open(string value)
        {
            _currentEvent = _eventsManager.GetEvent(value);
        }
    }
}
