/*
 * A fixed-size array of cells created up front from Settings, plus a list of change callbacks.
 * Controllers edit the cells directly and then call Fire. Listen ignores a callback that is
 * already registered, so each callback runs once per Fire, in registration order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Things.Models;

namespace Containers.Models
{
    [Serializable]
    public class Storage : IStorage
    {
        private readonly string _saveKey;
        private readonly List<Action> _listeners = new List<Action>();

        public Storage(Settings settings)
        {
            Uid = settings.Uid;
            _saveKey = "Container[" + settings.Uid + "].DataRaft";
            Cells = new Cell[settings.Size];
            for (int i = 0, max = settings.Size; i < max; i++)
            {
                Cells[i] = new Cell();
            }
        }
        public string Uid { get; private set; }
        public Cell[] Cells { get; private set; }
        /// <summary>
        /// The first selected cell by index, or null.
        /// </summary>
        public Cell Selected
        {
            get
            {
                for (int i = 0, max = Cells.Length; i < max; i++)
                {
                    if (Cells[i].Selected)
                        return Cells[i];
                }
                return null;
            }
        }
        public int Length => Cells.Length;
        /// <summary>
        /// Skips empty cells and matches on the item's Uid, returning the first hit or null.
        /// </summary>
        public Cell Find(ThingType kind)
        {
            for (int i = 0, max = Cells.Length; i < max; i++)
            {
                if (Cells[i].Thing != null && Cells[i].Thing.Uid == kind)
                    return Cells[i];
            }
            return null;
        }
        /// <summary>
        /// Resets each cell, which also clears selection; the array and its length stay the same.
        /// </summary>
        public void Clear()
        {
            for (int i = 0, max = Cells.Length; i < max; i++)
            {
                Cells[i].Reset();
            }
        }
        public void Listen(Action callback)
        {
            if (_listeners.Contains(callback) is false)
                _listeners.Add(callback);
        }
        public void Unlisten(Action callback)
        {
            if (_listeners.Contains(callback))
                _listeners.Remove(callback);
        }
        public void Fire()
        {
            foreach (var action in _listeners)
            {
                action.Invoke();
            }
        }

        /// <summary>
        /// Uid names the storage; Size fixes its cell count for the storage's lifetime.
        /// </summary>
        [Serializable]
        public class Settings
        {
            public string Uid;
            public int Size;
        }
    }
}
