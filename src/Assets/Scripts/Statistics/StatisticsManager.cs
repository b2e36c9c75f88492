/*
 * Keeps player statistics in three persisted storages: per-key counters, per-key local entries,
 * and global entries that accumulate saved local data. The constructor loads all three at once, so
 * reads work before Initialize runs; Initialize subscribes to the increment and add signals, and
 * Dispose unsubscribes. Increments go to the counters and added amounts go to the local entries.
 * For keys that callers have registered through Listen, each change is re-broadcast as a
 * StatisticEvent carrying the current local entry, and SaveGlobal folds both local storages into
 * the global one.
 */
using System;
using Acme.Cloud.DataService.Interfaces;
using System.Collections.Generic;
using Other;
using Statistics.Models;
using Statistics.Signals;
using Zenject;

namespace Statistics
{
    public class StatisticsManager : IInitializable, IDisposable
    {
        private readonly Storage<double> _local;
        private readonly Storage<StatisticEntry> _localEntries;
        private readonly Storage<StatisticEntry> _globalEntries;
       
        private readonly StatisticsAdd _add;
        private readonly StatisticsInc _inc;
        private readonly StatisticEvent _event;

        /// <summary>
        /// Listener reference counts per key: calling Listen twice and then Unlisten once leaves 1,
        /// so events keep firing until the count reaches zero and the key is removed.
        /// </summary>
        private readonly Dictionary<string, int> _keyEvents = new Dictionary<string, int>();

        public StatisticsManager(IDataService service, StatisticsAdd add, StatisticsInc inc, StatisticEvent ev)
        {
            _add = add;
            _inc = inc;
            _event = ev;
            
            // Each storage is built with a key name, the data service and a summing combiner;
            // StatisticEntry supplies its own + operator for this.
            _local = new Storage<double>("Player.Statistic", service,(x,y) => x+y);
            _localEntries = new Storage<StatisticEntry>("Player.StatisticEntry", service,(x,y) => x+y);
            _globalEntries = new Storage<StatisticEntry>("Player.GlobalStatistic", service,(x,y) => x+y);
            Start();
        }

        private void Start()
        {
            _local.Load();
            _localEntries.Load();
            _globalEntries.Load();
        }

        public void Initialize()
        {
            _inc.Listen(OnInc);
            _add.Listen(OnAdd);
            UnityEngine.Debug.Log("[StatisticsManager] Initialized!");
        }

        public void Dispose()
        {
            _localEntries.DrawAllKeys();
            _inc.Unlisten(OnInc);
            _add.Unlisten(OnAdd);
        }

        private void OnInc(string key)
        {
            _local.Add(key, 1);
            if (_keyEvents.ContainsKey(key))
            {
                // The fired entry comes from GetLocalEntry, which prefers a local entry over the
                // counter when the key has both.
                _event.Fire(key, GetLocalEntry(key));
            }
        }
        
        private void OnAdd(string key, double value)
        {
            _localEntries.Add(key, new StatisticEntry(value));
            if (_keyEvents.ContainsKey(key))
            {
                _event.Fire(key, GetLocalEntry(key));
            }
        }

        public double Get(string key)
        {
            return _local.Get(key);
        }

        public void Listen(string key)
        {
            if (_keyEvents.ContainsKey(key))
            {
                _keyEvents[key]++;
                return;
            }
            _keyEvents.Add(key, 1);
        }

        public void Unlisten(string key)
        {
            if (!_keyEvents.ContainsKey(key)) return;
            _keyEvents[key]--;
            if (_keyEvents[key] == 0)
            {
                _keyEvents.Remove(key);
            }
        }
        
        /// <summary>
        /// Uses the local entry when the key has one; otherwise it wraps the counter value in a new
        /// StatisticEntry.
        /// </summary>
        public StatisticEntry GetLocalEntry(string key)
        {
            StatisticEntry entry = null;
            if (_localEntries.ContainsKey(key))
            {
                entry = _localEntries.Get(key);
            }
            else
            {
                entry = new StatisticEntry(_local.Get(key));
            }
            return entry;
        }

        public StatisticEntry GetGlobalEntry(string key)
        {
            return _globalEntries.Get(key);
        }
        
        public StatisticEntry GetEntry(string key)
        {
            var local = GetLocalEntry(key);
            var global = GetGlobalEntry(key);
            // When both exist, the result is global plus local through StatisticEntry's +
            // operator; otherwise it is whichever side is non-null, or null.
            if (local != null && global != null)
            {
                return global + local;
            }
            if (local != null)
            {
                return local;
            }
            if (global != null)
            {
                return global;
            }

            return null;
        }

        public void SaveLocal()
        {
            _local.Save();
            _localEntries.Save();
        }

        public void SaveGlobal()
        {
            // Counters are merged into global storage as entries too, so a key used both by
            // increments and by adds gets its entry and its counter added to the same global key.
            foreach (var item in _localEntries)
            {
                _globalEntries.Add(item.Key, item.Value);
            }
            foreach (var item in _local)
            {
                _globalEntries.Add(item.Key, new StatisticEntry(item.Value));
            }
            _globalEntries.Save();
        }

        public void ClearLocal()
        {
            // ClearLocal leaves the global storage alone; ClearAll below calls Clear on all three.
            _local.Delete();
            _localEntries.Delete();
        }

        public void ClearAll()
        {
            _local.Clear();
            _localEntries.Clear();
            _globalEntries.Clear();
        }
    }
}
