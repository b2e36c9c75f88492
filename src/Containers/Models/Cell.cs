/*
 * A single inventory slot holding an item reference, a quantity and a selection flag. It counts as
 * empty exactly when no item is set, whatever the quantity. Put and Add raise the quantity without
 * any stack-size check, SafeAdd caps it at the item's stack size, and Remove clears the slot when
 * the quantity reaches zero.
 */
using System;
using Things.Models;
using UnityEngine;

namespace Containers.Models
{
    [Serializable]
    public class Cell
    {
        [SerializeField] private Item _thing;
        [SerializeField] private int _quantity;
        public bool Selected;
        public Cell()
        {
        }
        public Item Thing
        {
            get => _thing;
        }
        public int Quantity
        {
            get => _quantity;
        }
        /// <summary>
        /// Adds count to the quantity already held, so it serves both an empty slot and topping up
        /// the same item; Set overwrites the quantity instead.
        /// </summary>
        public void Put(Item item, int count = 1)
        {
            _thing = item;
            Add(count);
        }
        public void Set(Item item, int count = 1)
        {
            _thing = item;
            _quantity = count;
        }
        public bool Contains(ThingType thing)
        {
            return _thing != null && _thing.Uid == thing;
        }
        public bool Contains(string thing)
        {
            return _thing != null && _thing.Uid.Uid == thing;
        }
        public bool IsEmpty() => _thing == null;
        public void Add(int count = 1)
        {
            if (count < 1) throw new Exception("Count can't be smaller than 1");
            _quantity += count;
        }
        /// <summary>
        /// With stack size 20, quantity 18 and count 5, the total of 23 is capped to 20.
        /// </summary>
        public void SafeAdd(int count)
        {
            if (count < 1) throw new Exception("Count can't be smaller than 1");
            var total = Quantity + count;
            if (total > _thing.StackSize)
            {
                _quantity = _thing.StackSize;
            }
            else
            {
                _quantity = total;
            }
        }
        /// <summary>
        /// The sign of count is ignored. With quantity 3, Remove(3) resets the slot and Remove(4)
        /// throws.
        /// </summary>
        public void Remove(int count)
        {
            count = Mathf.Abs(count);
            _quantity -= count;
            if (_quantity == 0)
            {
                Reset();
            }
            else if (_quantity < 0)
            {
                throw new Exception($"Not enough of items" + Quantity + "/" + count);
            }
        }
        public void Reset()
        {
            _thing = null;
            _quantity = 0;
            Selected = false;
        }
        public void CopyFrom(Cell other)
        {
            _thing = other._thing;
            _quantity = other._quantity;
            Selected = other.Selected;
        }
        public void Swap(Cell other)
        {
            /// SWAP THINGS
            var thing = other._thing;
            var quantity = other._quantity;
            other._thing = _thing;
            other._quantity = _quantity;
            _thing = thing;
            _quantity = quantity;
            /// SWAP SELECTED STATE
            Selected = false;
            other.Selected = false;
        }
    }
}
