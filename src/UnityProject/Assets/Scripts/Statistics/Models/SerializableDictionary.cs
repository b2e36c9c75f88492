/*
 * Supplies a string-keyed dictionary that Unity's serializer can store by mirroring it into two
 * parallel lists. Alongside it are a running statistic record with a merge operator and a lookup
 * by value kind, and a named store. The store merges added entries and reads and writes its whole
 * dictionary through the data service under one key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Acme.Cloud.DataService.Interfaces;
using Quests.Enums;
using UnityEngine;

namespace Statistics.Models
{
    public class SerializableDictionary<T> : Dictionary<string, T>, ISerializationCallbackReceiver
    {
        [SerializeField] private List<string> _keys = new List<string>();
        [SerializeField] private List<T> _values = new List<T>();

        /// <summary>
        /// Rebuilds both lists from the current pairs, keeping each key and value at the same
        /// index.
        /// </summary>
        public void OnBeforeSerialize()
        {
            _keys = new List<string>();
            _values = new List<T>();
            foreach (var kvp in this)
            {
                _keys.Add(kvp.Key);
                _values.Add(kvp.Value);
            }
        }

        /// <summary>
        /// Refills the dictionary from the lists by index. A count mismatch throws, a repeated key
        /// keeps its last value, and both lists are emptied afterwards.
        /// </summary>
        public void OnAfterDeserialize()
        {
            Clear();

            if (_keys.Count != _values.Count)
            {
                throw new Exception(string.Format(
                    "there are {0} keys and {1} values after deserialization. Make sure that both key and value types are serializable.",
                    _keys.Count, _values.Count));
            }

            for (var i = 0; i < _keys.Count; i++)
            {
                this[_keys[i]] = _values[i];
            }

            _keys.Clear();
            _values.Clear();
        }
    }

    [Serializable]
    public class StatisticEntry
    {
        public double Total;
        public double Average;
        public int Count;
        public double Last;

        public StatisticEntry()
        {
        }

        public StatisticEntry(double value)
        {
            Total = value;
            Average = value;
            Count = 1;
            Last = value;
        }

        /// <summary>
        /// Merges a new reading into a running entry: totals add, the count grows by one and the
        /// average is the new total over the new count. For a total of 10 over count 2 plus a
        /// reading of 4, the result is total 14, count 3, average about 4.67 and last 4.
        /// </summary>
        public static StatisticEntry operator +(StatisticEntry a, StatisticEntry b)
            => new StatisticEntry {Total = a.Total + b.Total, Count = a.Count + 1, Average = (a.Total + b.Total) / (a.Count + 1), Last = b.Last};

        public double this[ValueKeyEnum value]
        {
            get
            {
                switch (value)
                {
                    case ValueKeyEnum.Total:
                        return Total;
                    case ValueKeyEnum.Average:
                        return Average;
                    case ValueKeyEnum.Count:
                        return Count;
                    case ValueKeyEnum.Last:
                        return Last;
                    default:
                        // Any enum value outside the four handled cases throws.
                        throw new ArgumentOutOfRangeException(nameof(value), value, null);
                }
            }
        }
    }


    /// <summary>
    /// Keeps a dictionary under one data service key; Add merges into an existing entry with the
    /// supplied function instead of replacing it.
    /// </summary>
    class Storage<T> : IEnumerable<KeyValuePair<string, T>>
    {
        private readonly string _key;
        private readonly Func<T, T, T> _add;
        private readonly IDataService _db;

        public Storage(string key, IDataService db, Func<T, T, T> add)
        {
            _key = key;
            _db = db;
            _add = add;
        }

        private SerializableDictionary<T> _entries = new SerializableDictionary<T>();

        public void Add(string key, T entry)
        {
            if (_entries.ContainsKey(key))
                _entries[key] = _add(_entries[key], entry);
            else
                _entries[key] = entry;
        }

        public bool ContainsKey(string key) => _entries.ContainsKey(key);

        /// <summary>
        /// Missing keys give default(T), which is null for reference types.
        /// </summary>
        public T Get(string key) => _entries.ContainsKey(key) ? _entries[key] : default;

        /// <summary>
        /// Writes the whole dictionary and flushes the data service.
        /// </summary>
        public void Save()
        {
            _db.SetObject(_key, _entries);
            _db.Save();
        }

        /// <summary>
        /// Replaces the entries with the stored dictionary, keeping an empty one if nothing is
        /// stored.
        /// </summary>
        public void Load()
        {
            _entries.Clear();
            _entries = _db.GetObject<SerializableDictionary<T>>(_key) ?? _entries;
        }

        /// <summary>
        /// Empties memory and removes the stored key; Clear only empties memory.
        /// </summary>
        public void Delete()
        {
            _entries.Clear();
            _db.Delete(_key);
        }

        public void Clear()
        {
            _entries.Clear();
        }

        public void DrawAllKeys()
        {
            foreach (var entry in _entries)
            {
                Debug.Log($"[Storage] Key: {entry.Key}");
            }
        }

        public IEnumerator<KeyValuePair<string, T>> GetEnumerator() => _entries.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
