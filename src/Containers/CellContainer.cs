/*
 * Edits one storage's cells by slot index. It puts an item kind into a given slot, removes from
 * it, swaps or merges with an outside cell, finds the first empty slot and toggles selection. Each
 * method that takes an index checks it first through Check, changes the Cell objects in
 * Storage.Cells in place, then calls Storage.Fire so listeners can refresh. Rejected requests
 * return false or do nothing, without firing. When the storage is a SuperStorage, an index can
 * reach a cell of any storage it combines.
 */
using Containers.Models;
using Things.Models;
using UnityEngine;
using Zenject;

namespace Containers.Controllers
{
    public class CellContainer : AbstractContainer
    {
        [Inject]
        public CellContainer(IStorage storage, Items database) : base(storage, database)
        {
        }
        /// <summary>
        /// Succeeds only when the slot is empty or already holds the same kind. A stackable kind
        /// must fit under its stack size in full: with stack size 10 and 7 in the slot, count 3 is
        /// accepted and count 4 is refused with nothing changed. A non-stackable kind goes only
        /// into an empty slot, one at a time.
        /// </summary>
        public bool Put(int index, ThingType thing, int count = 1)
        {
            if(Check(index) is false)
                return false;
            if(thing == Item.None)
                return false;

            if(count < 1)
                return false;

            Cell cell = Storage.Cells[index];
            if(cell.IsEmpty() || cell.Thing.Is(thing))
            {
                var item = _database.Get(thing);
                if(item.Stackable)
                {
                    if(cell.Quantity + count <= item.StackSize)
                    {
                        cell.Put(item, count);
                        Storage.Fire();
                        return true;
                    }
                }
                else
                {
                    if(cell.IsEmpty() && count == 1)
                    {
                        cell.Put(item, count);
                        Storage.Fire();
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Returns -1 when every cell is occupied or the storage has no cells.
        /// </summary>
        public int FindFirstEmpty()
        {
            var max = Storage.Cells.Length;
            var index = -1;
            for (int i = 0; i < max; i++)
            {
                if(Storage.Cells[i].IsEmpty())
                {
                    index = i;
                    break;
                }
            }
            return index;
        }
        /// <summary>
        /// The slot must hold the given kind. Cell.Remove throws when count exceeds the held
        /// quantity and clears the cell when the quantity reaches zero.
        /// </summary>
        public bool Remove(int index, ThingType thing, int count = 1)
        {
            if(Check(index) is false)
                return false;

            if(thing == Item.None)
                return false;

            if(count < 1)
                return false;

            if(Storage.Cells[index].IsEmpty() || !Storage.Cells[index].Thing.Is(thing))
                return false;

            Storage.Cells[index].Remove(count);
            Storage.Fire();
            return true;
        }
        public bool Swap(int a, Cell other)
        {
            if(Check(a) is false)
                return false;
            if(Storage.Cells[a] == other)
                return false;

            Storage.Cells[a].Swap(other);
            Storage.Fire();
            return true;
        }
        /// <summary>
        /// When both cells hold the same stackable kind, the items merge into slot a instead of
        /// swapping. With stack size 20, slot a at 15 and other at 10, the total of 25 exceeds 20,
        /// so min(20 - 15, 10) = 5 move over, leaving 20 and 5. With 15 and 4, all 4 move and other
        /// is reset. Every other case swaps contents and clears both selection flags.
        /// </summary>
        public bool SwapOrCombine(int a, Cell other)
        {
            if(Check(a) is false)
                return false;
            
            var cell = Storage.Cells[a];
            if(cell == other)
                return false;

            if(cell.Thing != null && other.Thing != null 
            && other.Thing.Stackable && other.Thing.Is(cell.Thing.Uid))
            {
                var canAdd = other.Quantity + cell.Quantity <= cell.Thing.StackSize;
                if(canAdd)
                {
                    cell.Add(other.Quantity);
                    other.Reset();
                }
                else
                {
                    var count = Mathf.Min(other.Thing.StackSize - cell.Quantity, other.Quantity);
                    if(count > 0)
                    {
                        cell.Add(count);
                        other.Remove(count);
                    }
                }
                Storage.Fire();
                return true;
            }
            
            Storage.Cells[a].Swap(other);
            Storage.Fire();
            return true;
        }
        public void Select(int index)
        {
            if(Check(index) is false)
                return;
            
            Storage.Cells[index].Selected = true;
            Storage.Fire();
        }
        public void Deselect(int index)
        {
            if(Check(index) is false)
                return;

            Storage.Cells[index].Selected = false;
            Storage.Fire();
        }

        /// <summary>
        /// Storage.Length is used so that a SuperStorage reports the summed size of its members.
        /// </summary>
        private bool Check(int index) 
        {
            return index > -1 && index < Storage.Length;
        }
    }
}
