/*
 * Asset holding per-location event settings and two curves that map a uniform random value in
 * [0,1) to an event duration or an item amount. Each random call seeds a new System.Random from
 * _seed and then increments it, and the setter wraps Int32.MaxValue back to zero.
 */
using System;
using System.Linq;
using Survival.Map.Model;
using UnityEngine;

namespace Survival.MapEvents {
    [CreateAssetMenu(menuName = "Map/LocationEventsSetting", fileName = "LocationEventsSetting")]
    public class LocationEventsSetting : ScriptableObject {

        [SerializeField] EventSetting[] _events;
        [SerializeField] AnimationCurve _itemRandomSpawn;
        [SerializeField] AnimationCurve _timeRandomSpawn;

        int _seedValue;
        int _seed { get => _seedValue; set {_seedValue = value == Int32.MaxValue ? 0 : value;} }

        /// <summary>
        /// Returns null for an unknown uid and throws if two settings share one.
        /// </summary>
        public EventSetting Get(string uid) => _events.SingleOrDefault(f => f.Uid == uid);

        public int GetRandomEventTime() {
            var random = new System.Random(_seed++);
            return (int) _timeRandomSpawn.Evaluate((float)random.NextDouble());
        }
        public int GetRandomItemAmount() {
            var random = new System.Random(_seed++);
            return (int) _itemRandomSpawn.Evaluate((float)random.NextDouble());
        }
    }
}
