/*
 * Tracks a fuel store made of whole fuel units in the Input cell plus a partly burned remainder in
 * Callories. Consume draws energy from the remainder first, then breaks fuel units. Calorific
 * caches each unit's value in CalloriesOld so it stays known once the cell empties.
 */
using Containers.Models;
using Survival.Models;
using Things.Models;
using UnityEngine;

namespace Manufactures
{
    public class Heat
    {
        public LongEntry CalloriesOld;
        public LongEntry Callories;
        public Cell Input;

        public int Amount => Input.Quantity * Calorific + (int)Callories.Value;

        public float Percentage
        {
            get
            {
                var c = Calorific;
                if (c == 0) return 0;
                return (float) Callories.Value / c;
            }
        }

        public int Calorific
        {
            get
            {
                if (Input.Thing == null)
                {
                    return (int) CalloriesOld.Value;
                }

                if (Input.Thing.Calorific != CalloriesOld.Value)
                {
                    CalloriesOld.Value = Input.Thing.Calorific;
                }

                return Input.Thing.Calorific;
            }
        }

        /// <summary>
        /// Example with Calorific 10, 3 units, Callories 4 and delta 15: the total is 34 and 19 is
        /// left, so 1 unit stays and Callories becomes 9. Returns the amount actually drawn, which
        /// is below delta only when the whole store runs out.
        /// </summary>
        public int Consume(int delta)
        {
            if (Callories.Value > delta)
            {
                Callories.Value -= delta;
                return delta;
            }

            if (Calorific == 0)
            {
                var consumed = (int) Callories.Value;
                Callories.Value = 0;
                return consumed;
            }

            var amount = Amount;
            if (amount > delta)
            {
                var left = amount - delta;
                var divideOn = Mathf.Max(Calorific, 1);

                if (left >= Calorific)
                {
                    Input.Set(Input.Thing, left / Calorific);
                    if (Input.Quantity == 0)
                    {
                        Input.Reset();
                    }
                }
                else
                {
                    Input.Reset();
                }

                Callories.Value = left % divideOn;
                return delta;
            }

            Input.Reset();
            Callories.Value = 0;
            return amount;
        }
    }
}
