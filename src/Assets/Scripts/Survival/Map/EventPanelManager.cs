/*
 * Drives the map event panel. Open looks up an event by uid and fills the view. Start spends the
 * event's dublon price, starts the event, and reschedules the third local push to the event's end.
 * The reward button opens the EventRewardManager window with the event uid. Open must come before
 * the buttons are used, because both handlers read the event it stores.
 */
using System;
using System.Collections.Generic;
using Acme.Analytics;
using Acme.Gui.Controllers;
using Acme.Gui.Interfaces;
using Acme.Gui.Signals;
using Acme.Localization.Interfaces;
using LocalPushNotification;
using Save.Models;
using Survival.Controllers;
using Survival.MapEvents;
using Survival.Windows;
using UnityEngine;
using Zenject;

namespace Survival.Map
{
    public class EventPanelManager : IPanel
    {
        /// <summary>
        /// Event chosen by the last Open call. Null until Open runs, which Refresh checks before
        /// drawing.
        /// </summary>
        private EventData _active;
        private readonly EventPanel _view;
        private readonly Transitions _transitions;
        private readonly MapEventsManager _events;
        private readonly PlayerManager _player;
        private readonly ILocalization _localization;
        private readonly AnalyticsManager _analyticsManager;
        private readonly LocalPushManager _localPushManager;
        private readonly LocalPushManager.Settings _localPushSetting;

        public EventPanelManager(EventPanel view, Transitions transitions, MapEventsManager events,
            PlayerManager player,
            ILocalization localization, AnalyticsManager analyticsManager, LocalPushManager localPushManager, LocalPushManager.Settings localPushSetting)
        {
            _view = view;
            _transitions = transitions;
            _events = events;
            _player = player;
            _localization = localization;
            _analyticsManager = analyticsManager;
            _localPushManager = localPushManager;
            _localPushSetting = localPushSetting;
        }

        public string Uid => "EventPanel";

        public void Attach(Transform parent)
        {
            _view.Attach(parent);
        }

        public void Detach()
        {
            _view.Detach();
        }

        public void Listen()
        {
            _view.Listen
            (
                OnStartEvent,
                OnGetReward
            );
        }

        public void Unlisten()
        {
            _view.Unlisten();
        }

        /// <summary>
        /// The uid names the event for both the lookup here and the later reward window.
        /// </summary>
        public void Open(string value)
        {
            _active = _events.GetEvent(value);
            Refresh();
        }

        public void Hide()
        {
            _view.Hide();
        }

        private void OnStartEvent()
        {
            PlayerJson player = _player.GetPlayerJson();
            // Nothing happens when the player cannot afford the event: with 10 dublons and a price
            // of 15 the method returns before spending or starting anything.
            if (player.Dublon < _active.DublonPrice)
                return;

            // The price is taken from the player data object returned by the PlayerManager; this
            // method does not call Save.
            player.Dublon -= _active.DublonPrice;
            _events.StartEvent(_active.Uid);
            _view.SetDublon(player.Dublon);
            Refresh();

            // Any earlier push under the same id is cancelled first, so only one journey reminder
            // stays scheduled.
            _localPushManager.CancelPush(LocalPushIDs.Third);
            DateTime now = DateTime.UtcNow;
            // EndTime is read as seconds counted from the zero DateTime value. The minutes until
            // the push are the gap between that moment and the current local time, truncated to a
            // whole number.
            int minutes = (int)(new DateTime().AddSeconds(_active.EndTime) - now.ToLocalTime()).TotalMinutes;
            _localPushManager.CreatePushByIndex(LocalPushIDs.Third, _localPushSetting.JourneyPushIndex, minutes);

            var paramEvent = new Dictionary<string, object>() { { "name", _active.Uid } };
            _analyticsManager.Event("map.islands.start", paramEvent);
        }

        private void OnGetReward()
        {
            _transitions.EventReward.Fire(_active.Uid);
        }

        private void Refresh()
        {
            // Without an opened event there is nothing to show, so the view keeps its previous
            // content.
            if (_active == null)
                return;

            // The name and description are localized with the event uid plus ".Name" and
            // ".Description". The last argument enables starting only while no event is running.
            _view.SetEvent
            (
                _localization.Get(_active.Uid + ".Name"),
                _localization.Get(_active.Uid + ".Description"),
                _events.GetEvent(_active.Uid),
                !_events.IsEventStarted()
            );

            // A new player is shown 0 dublons instead of the stored amount.
            _view.SetDublon(_player.IsNewPlayer ? 0 : _player.GetPlayerJson().Dublon);
        }

        /// <summary>
        /// Signal that opens the reward window and passes it the event uid.
        /// </summary>
        public class Transitions
        {
            public readonly OpenSignal<EventRewardManager, string> EventReward;

            [Inject]
            public Transitions(WindowsController window)
            {
                EventReward = window.Window<EventRewardManager, string>();
            }
        }
    }
}
