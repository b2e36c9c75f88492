/*
 * Treats a storage as a pool keyed by item kind rather than by slot. Items are added by topping up
 * partial stacks of the same kind and then filling empty cells; they are counted and removed
 * across all cells and selected by kind. IsEnoughSpace repeats Put's walk without changing any
 * cell, so the two must stay in step. Kinds are looked up in the injected item database, and
 * changes end with Storage.Fire.
 */
using System;
using System.Linq;
using Containers.Models;
using Things.Models;
using UnityEngine;
using Zenject;

namespace Containers.Controllers
{
    public class StackContainer : AbstractContainer
    {
        [Inject]
        public StackContainer(IStorage storage, Items database) : base(storage, database)
        {
        }

        /// <summary>
        /// For stackable kinds, partial stacks of the same kind are topped up first, then empty
        /// cells take up to a full stack each. With stack size 10, one cell holding 8 and count 15,
        /// that cell goes to 10 leaving 13, the first empty cell takes 10 and the next empty cell
        /// takes 3. When cells run out it returns false, and cells filled along the way keep what
        /// was added.
        /// </summary>
        public bool Put(ThingType value, int count = 1)
        {
            if (value.Is(Item.None) || count < 1)
                return false;

            var item = _database.Get(value);
            if (item == null)
            {
                UnityEngine.Debug.Log($"[StackContainer] pick: {value.Uid}");
                return false;
            }
            var stackSize = item.StackSize;
            if (item.Stackable)
            {
                foreach (var cell in Storage.Cells)
                {
                    if (cell.Quantity >= stackSize)
                        continue;

                    if (cell.Contains(value) is false)
                        continue;

                    if (cell.Quantity + count <= stackSize)
                    {
                        cell.Add(count);
                        Storage.Fire();
                        return true;
                    }

                    // The cell is filled to stackSize and the remainder carries on to the next
                    // matching cell.
                    var diff = stackSize - cell.Quantity;
                    cell.Add(diff);
                    count -= diff;
                }
            }

            // Non-stackable kinds start here directly, still placing up to stackSize in each empty
            // cell.
            foreach (var cell in Storage.Cells)
            {
                if (cell.IsEmpty())
                {
                    if (count > stackSize)
                    {
                        count -= stackSize;
                        cell.Put(item, stackSize);
                    }
                    else
                    {
                        cell.Put(item, count);
                        Storage.Fire();
                        return true;
                    }
                }
            }

            Storage.Fire();
            return false;
        }

        /// <summary>
        /// Follows Put's walk using counts alone; true means the whole count would fit.
        /// </summary>
        public bool IsEnoughSpace(ThingType value, int count = 1)
        {
            if (value.Is(Item.None) || count < 1)
                return false;

            var item = _database.Get(value);
            if (item == null)
            {
                UnityEngine.Debug.Log($"[StackContainer] pick: {value.Uid}");
                return false;
            }
            var stackSize = item.StackSize;
            if (item.Stackable)
            {
                foreach (var cell in Storage.Cells)
                {
                    if (cell.Quantity >= stackSize)
                        continue;

                    if (cell.Contains(value) is false)
                        continue;

                    if (cell.Quantity + count <= stackSize)
                    {
                        return true;
                    }

                    var diff = stackSize - cell.Quantity;
                    count -= diff;
                }
            }

            foreach (var cell in Storage.Cells)
            {
                if (cell.IsEmpty())
                {
                    if (count > stackSize)
                    {
                        count -= stackSize;
                    }
                    else
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The first item held in any non-empty cell, in cell order, or null when every cell is
        /// empty.
        /// </summary>
        public Item Head()
        {
            return Storage.Cells.Where(t => t.IsEmpty() is false)
                .Select(t => t.Thing)
                .FirstOrDefault();
        }
        /// <summary>
        /// Marks every cell of the kind as selected and clears the flag on all other cells. Throws
        /// if nothing matched; for the none kind it throws without changing any flag.
        /// </summary>
        public void Select(ThingType value)
        {
            var find = false;
            if (value.Is(Item.None) is false)
            {
                foreach (var cell in Storage.Cells)
                {
                    if (cell.Contains(value))
                    {
                        cell.Selected = true;
                        find = true;
                    }
                    else
                        cell.Selected = false;
                }
            }
            if (find is false)
                throw new Exception($"No item of \"{value}\" kind in inventory!");
            Storage.Fire();
        }
        public int Count(ThingType value)
        {
            if (value.Is(Item.None) is false)
                return Storage.Cells.Where(t => t.Contains(value)).Sum(t => t.Quantity);
            return 0;
        }
        /// <summary>
        /// Takes one item from the first cell that holds the kind.
        /// </summary>
        public bool Remove(ThingType value)
        {
            if (value.Is(Item.None))
                return false;
            foreach (var cell in Storage.Cells)
            {
                if (cell.Contains(value))
                {
                    cell.Remove(1);
                    Storage.Fire();
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// The total is checked first, so a removal never happens only in part. With cells of 3 and
        /// 5 and count 6, the first cell is emptied and 3 come from the second.
        /// </summary>
        public bool Remove(ThingType value, int count)
        {
            if (value.Is(Item.None) || Count(value) < count)
                return false;

            foreach (var cell in Storage.Cells)
            {
                if (cell.Contains(value))
                {
                    var quantity = cell.Quantity;
                    if (quantity >= count)
                    {
                        cell.Remove(count);
                        Storage.Fire();
                        return true;
                    }
                    else
                    {
                        cell.Remove(quantity);
                        count -= quantity;
                    }
                }
            }
            Deselect();
            return true;
        }

    }
}
