/*
 * Manages map events through their lifetime. The constructor loads the started-events record and a
 * seed from the data service, GetEvent returns a stored event or generates one from the location
 * settings, StartEvent stamps an end time and marks it started, and FinishEvent removes it. Every
 * change goes through Save, which writes the events and the seed and then saves the player
 * manager. Generation draws three rewards that differ where the reward list allows, and prices the
 * event from their rarity.
 */
using System;
using Acme.Cloud.DataService.Interfaces;
using Survival.Map.Model;
using System.Collections.Generic;
using System.Linq;
using Survival.Controllers;
using UnityEngine;

namespace Survival.MapEvents {
    public class MapEventsManager {
        readonly IDataService _dataService;
        readonly LocationEventsSetting _eventsSetting;
        readonly Things.Models.Items _itemsDb;
        readonly EventsStarted _events;
        readonly PlayerManager _playerManager;

        int _seedValue;
        /// <summary>
        /// The getter pre-increments, so every read returns a new value and also advances what Save
        /// stores; the setter wraps Int32.MaxValue to zero.
        /// </summary>
        int _seed { get => ++_seedValue; set {_seedValue = value == Int32.MaxValue ? 0 : value;} }

        public MapEventsManager(IDataService dataService, LocationEventsSetting eventsSetting, Things.Models.Items itemsDB, PlayerManager playerManager) {
            _dataService = dataService;
            _eventsSetting = eventsSetting;
            _itemsDb = itemsDB;
            _playerManager = playerManager;
            
            // With nothing stored, a fresh empty record is used.
            _events = _dataService.GetObject<EventsStarted>("Map.Events") ?? new EventsStarted();
            _seedValue = _dataService.GetInt("Map.Events.Seed");
        }

        void Save() {
            _dataService.SetObject("Map.Events", _events);
            _dataService.SetInt("Map.Events.Seed", _seedValue);
            _playerManager.Save();
        }

        /// <summary>
        /// Empties the list and deletes the stored events without calling Save, so the stored seed
        /// is left in place.
        /// </summary>
        public void Clear() {
            _events?.List.Clear();
            _dataService.Delete("Map.Events");
        }

        /// <summary>
        /// Once generated and saved, the same uid keeps returning that record; an uid with no
        /// setting returns null and adds nothing.
        /// </summary>
        public EventData GetEvent(string uid) {
            if (_events != null) {
                var eventData = _events.List.SingleOrDefault(f => f.Uid == uid);
                if (eventData != null)
                    return eventData;
            }

            return GenerateEvent(uid);
        }

        public bool IsEventStarted() => 
            _events.List.Any(f => f.IsStart);

        EventData GenerateEvent(string uid) {
            var setting = _eventsSetting.Get(uid);
            if (setting == null)
                return null;
            var data = new EventData(uid);
            var fitler = new List<string>();
            // The filter holds the rewards already drawn so that later slots avoid repeating them.
            for (var i = 0; i < data.Rewards.Length; i++) {
                data.Rewards[i] = GetRandomItem(setting.Reward, fitler);
                fitler.Add(data.Rewards[i]);
            }
            
            var sumRare = 0;
            foreach (var uidItem in data.Rewards) {
                    var itemT = _itemsDb.Get(uidItem);
                    sumRare += itemT.Rare;
            }
            // Example: rewards with rarity 1, 2 and 3 give a price of (1 + 2 + 3) * 2 = 12.
            data.DublonPrice = sumRare * 2;
            
            data.Required[0] = setting.Hunger;
            data.Required[1] = setting.Thirst;

            _events.List.Add(data);
            Save();
            return data;
        }

        /// <summary>
        /// A single _seed read seeds one System.Random that drives every retry of this call. When
        /// every item is already in the filter, repeat is true and the first drawn index is
        /// accepted, so a reward list with fewer than three items still ends with repeats. The list
        /// must be non-empty, since items[0] is read even when it has no items.
        /// </summary>
        string GetRandomItem(List<Things.Models.ThingType> items, List<string> filter) {
            var random = new System.Random(_seed);
            var repeat = items.All(f => filter.Contains(f.Uid));
            while (true) {
                var randomIndex = random.Next(0, items.Count);
                if (repeat || !filter.Any(f => f == items[randomIndex].Uid))
                    return items[randomIndex].Uid;
            }
        }

        public void StartEvent(string uid) {
            var evenSetting = _eventsSetting.Get(uid);
            var evenEvent = _events.List.Find(f => f.Uid == uid);
            // The duration in minutes is drawn between the setting's MinTime and MaxTime.
            var time = UnityEngine.Random.Range(evenSetting.MinTime, evenSetting.MaxTime);
            var date = DateTime.Now.AddMinutes(time);
            // EndTime is whole seconds counted from DateTime's default value using local time, so
            // anything comparing against it must use the same scale.
            evenEvent.EndTime = (long) (date - default(DateTime)).TotalSeconds;
            evenEvent.IsStart = true;
            Save();
        }

        public int GetRandomAmount() => _eventsSetting.GetRandomItemAmount();

        public void FinishEvent(string uid) {
            // Removing the record lets a later GetEvent with the same uid generate a fresh event.
            _events.List.RemoveAll(f => f.Uid == uid);
            Save();
        }
    }
}
