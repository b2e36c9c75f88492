/*
 * Keeps the started map events as a runtime list of EventData and mirrors them into a serialized
 * list of short-keyed EventJson records, since Unity serializes _jsons while List is marked
 * NonSerialized. OnBeforeSerialize rebuilds _jsons from List and OnAfterDeserialize rebuilds List
 * from _jsons, so each pass fully replaces the other side.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Survival.MapEvents {
  [Serializable]
  public class EventsStarted : ISerializationCallbackReceiver{
    [NonSerialized]
    public List<EventData> List = new List<EventData>();
    [SerializeField] List<EventJson> _jsons = new List<EventJson>();
    public void OnBeforeSerialize() {
        _jsons.Clear();
        foreach (var eventData in List) {
            _jsons.Add(new EventJson() {
                U = eventData.Uid,
                T = eventData.EndTime,
                S = eventData.IsStart,
                R = eventData.Rewards,
                Q = eventData.Required,
                D = eventData.DublonPrice
            });
        }
    }

    public void OnAfterDeserialize() {
        List.Clear();
        foreach (var eventsJson in _jsons) {
            // The constructor's preallocated arrays are replaced by the stored ones; a record
            // stored without Q falls back to a new two-slot array.
            List.Add(new EventData(eventsJson.U) {
                EndTime = eventsJson.T,
                IsStart = eventsJson.S,
                Rewards = eventsJson.R,
                Required = eventsJson.Q ?? new int[2],
                DublonPrice = eventsJson.D
            });
        }
    }
  }

  public class EventData {
    public string Uid;
    public bool IsStart;
    public long EndTime;
    public int[] Required;
    public string[] Rewards;

    public int DublonPrice;

    /// <summary>
    /// Rewards starts with three slots and Required with two; GenerateEvent fills both by index.
    /// </summary>
    public EventData(string uid) {
      Uid = uid;
      Rewards = new string[3];
      Required = new int[2];
    }
  }
}
