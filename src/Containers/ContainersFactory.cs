/*
 * Keeps one storage and one long entry per uid for the session, builds cell-style and stack-style
 * controllers over them, and copies both collections to and from the player save object. A storage
 * requested by uid is created on first use and then reused, so every controller asking for the
 * same uid edits the same cells. Only cached storages are written by Save; the combined storages
 * built by the Super and Multy methods are not cached themselves. A controller created before Load
 * may keep a storage object that Load replaces when the saved length differs.
 */
using System;
using System.Collections.Generic;
using Acme.Cloud.DataService.Interfaces;
using Containers.Models;
using Survival.Models;
using Things.Models;
using UnityEngine;
using Zenject;
using static Containers.Models.Storage;

namespace Containers.Controllers
{
    public class ContainersFactory
    {
        private readonly Dictionary<string, IStorage> _containers = new Dictionary<string, IStorage>();
        private readonly Dictionary<string, LongEntry> _entries = new Dictionary<string, LongEntry>();
        private readonly Items _database;
        private readonly IDataService _service;
        public ContainersFactory(Items database, IDataService service)
        {
            _database = database;
            _service = service;
        }

        /// <summary>
        /// True while the data service still holds the legacy list key.
        /// </summary>
        private bool _hasOldContainers => _service.Has("ListOfAllContainers");

        public IStorage Container(Settings settings)
        {
            if (!_containers.ContainsKey(settings.Uid))
                _containers[settings.Uid] = new Storage(settings);
            return _containers[settings.Uid];
        }
        /// <summary>
        /// When a cached storage's length differs from the requested one, a new empty storage
        /// replaces it. Controllers and listeners tied to the old object keep pointing at the old
        /// object.
        /// </summary>
        public IStorage Container(string uid, int length)
        {
            if (!_containers.ContainsKey(uid))
                _containers[uid] = new Storage(new Settings() { Size = length, Uid = uid });
            if (_containers[uid].Cells.Length != length)
            {
                _containers[uid] = new Storage(new Settings() { Size = length, Uid = uid });
            }
            return _containers[uid];
        }
        public CellContainer Cell(Settings settings)
            => new CellContainer(Container(settings), _database);
        public CellContainer Cell(IStorage container)
            => new CellContainer(container, _database);
        public StackContainer Stack(Settings settings)
            => new StackContainer(Container(settings), _database);
        public StackContainer Stack(Storage storage)
            => new StackContainer(storage, _database);

        /// <summary>
        /// Returns the cached entry for uid if there is one. Otherwise it stores and returns a copy
        /// of the given entry, so later changes to the argument don't reach the cache.
        /// </summary>
        public LongEntry Entry(string uid, LongEntry entry)
        {
            if (_entries.ContainsKey(uid))
                return _entries[uid];

            var clone = new LongEntry()
            {
                Key = entry.Key,
                Value = entry.Value
            };

            _entries[uid] = clone;
            return clone;
        }

        public StackContainer SuperStack(Settings a, Settings b)
            => SuperStack(Container(a), Container(b));
        public CellContainer SuperCell(Settings a, Settings b)
            => SuperCell(Container(a), Container(b));
        public CellContainer MultyCell(params Settings[] storages)
        {
            var all = new List<IStorage>();
            foreach (Settings storage in storages)
                all.Add(Container(storage));
            return MultyCell(all);
        }
        public StackContainer SuperStack(IStorage a, IStorage b)
        {
            // The random number from 0 to 999999 only varies the combined storage's uid; it is not
            // used as a cache key.
            var super = new SuperStorage("SuperStackContainer" + UnityEngine.Random.Range(0, 1000000));
            super.Add(a);
            super.Add(b);
            return new StackContainer(super, _database);
        }
        public CellContainer SuperCell(IStorage a, IStorage b)
        {
            var super = new SuperStorage("SuperCellContainer" + UnityEngine.Random.Range(0, 1000000));
            super.Add(a);
            super.Add(b);
            return new CellContainer(super, _database);
        }
        public CellContainer MultyCell(List<IStorage> storages)
        {
            var super = new SuperStorage("MultyCellContainer" + UnityEngine.Random.Range(0, 1000000));
            foreach (var storage in storages)
                super.Add(storage);
            return new CellContainer(super, _database);
        }
        public void Load(Save.Models.PlayerJson playerJson)
        {
            //Load containers
            if(playerJson.Containers != null)
            {
                foreach (var container in playerJson.Containers)
                {
                    // Legacy uids are rewritten before the lookup, so the data lands in the
                    // storage that uses the current name.
                    container.U = RenameOldContainer(container);

                    // Requesting the saved length makes the cached storage match the saved cell
                    // count, replacing it if the sizes differ.
                    var storage = Container(container.U, container.C.Length);
                    for (int i = 0; i < storage.Cells.Length; i++)
                    {
                        var cell = container.C[i];
                        if(cell.U != string.Empty)
                        {
                            storage.Cells[i].Set(_database.Get(cell.U), cell.Q);
                        }
                    }
                    storage.Fire();
                }
            }
            
            //Load entries
            if(playerJson.Entries != null)
            {
                // Entries are rebuilt from two parallel arrays, where UidEntries[i] is the key of
                // Entries[i]. Dictionary.Add throws on a repeated key.
                _entries.Clear();
                for (int i = 0; i < playerJson.Entries.Length; i++)
                {
                    _entries.Add(playerJson.UidEntries[i], playerJson.Entries[i]);
                }
            }
        }
        /// <summary>
        /// Splits on dots, dropping empty parts, and maps the ChestNormal prefix to Input while
        /// keeping the second part, so "ChestNormal.3" becomes "Input.3". Any other uid is returned
        /// unchanged.
        /// </summary>
        private string RenameOldContainer(StorageJson storage)
        {
            var uid = storage.U;
            var names = uid.Split(new char[] {'.'}, System.StringSplitOptions.RemoveEmptyEntries);
            if(names.Length > 0 && names[0] == "ChestNormal")
                uid = $"Input.{names[1]}";
            return uid;
        }
        public void Save(Save.Models.PlayerJson playerJson)
        {
            int i = 0;

            //This is for compatibility with old players save data
            if(_hasOldContainers)
                _service.Delete("ListOfAllContainers");
            
            //Save containers
            playerJson.Containers = new List<StorageJson>();
            foreach (var container in _containers)
            {
                var storage = new StorageJson(container.Key, container.Value.Length);
                for (int i2 = 0; i2 < container.Value.Cells.Length; i2++)
                {
                    var c = container.Value.Cells[i2];
                    storage.C[i2] = CellData.Create(c);
                }
                playerJson.Containers.Add(storage);
            }

            //Save entries
            playerJson.UidEntries = new string[_entries.Count];
            // Keys and values go into equal-length arrays at the same index, which is the layout
            // Load reads back.
            playerJson.Entries = new LongEntry[_entries.Count];
            i = 0;
            foreach (var entry in _entries)
            {
                playerJson.UidEntries[i] = entry.Key;
                playerJson.Entries[i] = entry.Value;
                ++i;
            }
        }
        /// <summary>
        /// Empties every cached storage and sets every entry to zero, but keeps them all cached, so
        /// Save still writes them.
        /// </summary>
        public void RemoveAllContainers()
        {
            foreach (var storage in _containers.Values)
                storage.Clear();
            foreach (var entry in _entries.Values)
                entry.Value = 0;
        }
        /// <summary>
        /// Once a storage is dropped from the cache, Save no longer writes it, and a later request
        /// for that uid creates an empty storage.
        /// </summary>
        public bool RemoveContainer(string storageUid) 
        {
            return _containers.Remove(storageUid);
        }

        public class Uids
        {
            public List<string> List = new List<string>();
        }
    }
}
