/*
 * Base for containers that delegate to an injected IStorage: it answers whether any cell holds a
 * thing, finds the first empty cell, clears the storage, drops the selection and forwards change
 * subscriptions, while keeping the item database for subclasses.
 */
namespace Containers.Controllers
{
    using System;
    using System.Linq;
    using Containers.Models;
    using Things.Models;
    using UnityEngine;
    using Zenject;

    public abstract class AbstractContainer
    {
        public readonly IStorage Storage;
        protected readonly Items _database;

        [Inject]
        protected AbstractContainer(IStorage storage, Items database)
        {
            Storage = storage;
            _database = database;
        }

        public Cell Selected()
        {
            return Storage.Selected;
        }

        public bool Contains(ThingType value)
        {
            // Item.None never counts as contained, even when cells hold it.
            return !value.Is(Item.None) && Storage.Cells.Any(t => t.Contains(value));
        }

        public bool Contains(string value)
        {
            // Null, empty and the literal text "null" are treated as no item and return false.
            return !string.IsNullOrEmpty(value) && value != "null" && Storage.Cells.Any(t => t.Contains(value));
        }

        public void Clear()
        {
            Storage.Clear();
        }

        public int Empty()
        {
            // Starts at -1 so the first cell reports index 0; for example, cells [full, empty,
            // full] return 1, and no empty cell (or no cells at all) returns -1.
            var count = -1;
            foreach (var cell in Storage.Cells)
            {
                count++;
                if (cell.IsEmpty()) return count;
            }

            return -1;
        }

        public void Deselect()
        {
            var selected = Storage.Selected;
            if (selected != null)
            {
                selected.Selected = false;
            }
        }

        public void Listen(Action callback)
        {
            Storage.Listen(callback);
        }

        public void Unlisten(Action callback)
        {
            Storage.Unlisten(callback);
        }
    }
}
