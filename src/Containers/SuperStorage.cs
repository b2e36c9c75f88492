/*
 * Presents several storages as one. Cells are exposed as a single array in the order the storages
 * were added, and lookups, clearing, listening and firing are passed on to each member. The
 * combined array holds the members' own Cell objects, so editing it by index edits the member
 * storages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Things.Models;

namespace Containers.Models
{
    public class SuperStorage : IStorage
    {
        private readonly List<IStorage> _containers = new List<IStorage>();

        private readonly List<Action> _listeners = new List<Action>();
        public SuperStorage(string uid)
        {
            Uid = uid;
        }
        public string Uid { get; private set; }
        public Cell[] Cells { get; private set; }
        public Cell Selected => _containers
            .Where(container => container.Selected != null)
            .Select(container => container.Selected)
            .FirstOrDefault();
        public int Length => _containers.Sum(container => container.Length);
        /// <summary>
        /// Adding itself or another SuperStorage throws. With one member, Cells is that member's
        /// own array; each later add builds a joined array, so members of 4 and 6 cells give 10,
        /// with index 5 being the second member's cell 1.
        /// </summary>
        public void Add(IStorage storage)
        {
            if(storage != this)
            {
                if(storage is SuperStorage)
                    throw new Exception("Do not put any SuperContainer into SuperContainers!");
                else
                {
                    _containers.Add(storage);
                    if(Cells == null)
                    {
                        Cells = _containers[0].Cells;
                    }
                    else
                    {
                        Cells = new Cell[Length];
                        int i = 0;
                        foreach (var container in _containers)
                        {
                            foreach (var item in container.Cells)
                            {
                                Cells[i] = item;
                                ++i;
                            }
                        }
                    }
                }
            }
            else
                throw new Exception("Circular dependency.");
        }

        /// <summary>
        /// The first match in member order, or null.
        /// </summary>
        public Cell Find(ThingType kind)
        {
            return _containers.Select(container => container.Find(kind)).FirstOrDefault(cell => cell != null);
        }
        public ThingType[] GetThingTypes()
        {
            var types = new List<ThingType>();
            foreach (var container in _containers)
            {
                var current = container.Cells
                    .Where(cell => cell.Thing.Uid.Uid != "None")
                    .Select(cell => cell.Thing.Uid);
                types.AddRange(current);
            }
            return types.ToArray();
        }
        public void Clear()
        {
            foreach (var container in _containers)
            {
                container.Clear();
            }
        }
        /// <summary>
        /// Callbacks are registered on the members present at the time of the call; a storage added
        /// later does not receive them.
        /// </summary>
        public void Listen(Action callback)
        {
            foreach (var container in _containers)
            {
                container.Listen(callback);
            }
        }
        public void Unlisten(Action callback)
        {
            foreach (var container in _containers)
            {
                container.Unlisten(callback);
            }
        }
        /// <summary>
        /// Each member fires its own listeners, so a callback registered on every member runs once
        /// per member.
        /// </summary>
        public void Fire()
        {
            foreach (var container in _containers)
            {
                container.Fire();
            }
        }
    }
}
