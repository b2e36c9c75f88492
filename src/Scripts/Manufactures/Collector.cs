/*
 * Fills output cells from a recipe's result list over time without consuming anything. Execute
 * turns elapsed time into whole cycles through the shared Progress entry, and CalculateSteps caps
 * those cycles by the free room in the output cells. Each cycle adds one randomly drawn result
 * ingredient, and the batch is reported to analytics. OnCollect separately puts collected items
 * into the matching or first empty output cell. Recipe, Output and Progress must be set before
 * Execute runs.
 */
using System;
using System.Linq;
using Acme.Analytics;
using Containers.Models;
using Survival.Models;
using Things.Models;
using UnityEngine;

namespace Manufactures
{
    public class Collector : IManufacture
    {
        private readonly string _name;
        private readonly AnalyticsManager _analitics;
        private readonly System.Random _random;

        private int _oldAmount;

        public Collector(string name, AnalyticsManager analitics)
        {
            _name = name;
            _analitics = analitics;
            _random = new System.Random();
        }

        public StationRecipe Recipe { get; set; }

        public Cell[] Input { get; set; }
        public Cell[] Output { get; set; }

        public LongEntry Progress { get; set; }

        public long Estimaged => Duration - Progress.Value;

        public float Percentage => Progress.Value / (float) Duration;

        public int Duration => Recipe == null ? 0 : Recipe.Duration;

        /// <summary>
        /// Items with no matching cell and no empty cell are dropped. A zero-quantity cell receives
        /// the item through Put, while an occupied cell only gets the count through SafeAdd.
        /// </summary>
        public void OnCollect(Item item, int count)
        {
            var cell = GetOutputOrEmpty(item.Uid.Uid);
            if (cell == null) return;

            if (cell.Quantity == 0)
            {
                cell.Put(item, count);
            }
            else
            {
                cell.SafeAdd(count);
            }
        }

        /// <summary>
        /// Example with Duration 10, Progress 3 and delta 25 gives 28 / 10 = 2 portions. With a cap
        /// of 2, two cycles run, 20 - 3 = 17 is returned and Progress resets. With a cap of 5, two
        /// cycles run, Progress becomes 28 % 20 = 8 and 12 is returned. Zero portions only add
        /// delta to Progress, and a cap of -1 leaves Progress alone and returns delta.
        /// </summary>
        public int Execute(int delta)
        {
            var steps = CalculateSteps();
            if (steps > -1)
            {
                var portions = (int)(delta + Progress.Value) / Recipe.Duration;
                if (portions >= steps)
                {
                    Produce(steps);
                    var used = steps * Recipe.Duration - (int)Progress.Value;
                    Progress.Value = 0;
                    return used;
                }
                else
                {
                    if (portions > 0)
                    {
                        Produce(portions);
                        Progress.Value = (delta + Progress.Value) % (portions * Recipe.Duration);
                        return portions * Recipe.Duration - (int) Progress.Value;
                    }

                    Progress.Value += delta;
                }
            }

            return delta;
        }

        private void Produce(int count)
        {
            SetOutput(count);
        }

        /// <summary>
        /// Each result allows (StackSize - Quantity) / Amount more cycles, so StackSize 20,
        /// Quantity 5 and Amount 4 give 3. Taking the minimum keeps every cell within its stack
        /// even if all random draws hit one ingredient. Returns -1 when a result has no cell or
        /// cannot take one more Amount; an empty Result makes Min throw.
        /// </summary>
        private int CalculateSteps()
        {
            var outputSteps = new int[Recipe.Result.Length];
            for (var i = 0; i < Recipe.Result.Length; i++)
            {
                var ingredient = Recipe.Result[i];
                var output = GetOutputOrEmpty(ingredient.Thing.Uid);
                if (output == null)
                {
                    return -1;
                }
                var summary = output.Quantity + ingredient.Amount;
                if (summary > ingredient.Item.StackSize)
                {
                    return -1;
                }

                var lack = ingredient.Item.StackSize - output.Quantity;
                var steps = lack / ingredient.Amount;
                outputSteps[i] = steps;
            }

            return outputSteps.Min();
        }

        public void Reset()
        {
            Progress.Value = 0;
        }

        public bool RecipeIsActual()
        {
            return Recipe != null;
        }

        /// <summary>
        /// Draws count times uniformly over Result and adds one Amount per draw. Each draw is
        /// numbered as an item/quantity pair in a single analytics event.
        /// </summary>
        private void SetOutput(int count)
        {
            if(count < 1)
                return;
            var json = new System.Collections.Generic.Dictionary<string, object>
            {
                {"name", _name}
            };

            var k = 1;

            for (var i = 0; i < count; i++)
            {
                var randomItemIndex = _random.Next(0, Recipe.Result.Length);
                var ingredient = Recipe.Result[randomItemIndex];
                var cell = GetOutputOrEmpty(ingredient.Thing.Uid);
                var amount = ingredient.Amount;
                if (cell.IsEmpty())
                {
                    cell.Set(ingredient.Item, amount);
                }
                else
                {
                    cell.Add(amount);
                }

                json.Add("item"+k, ingredient.Item.Uid.Uid);
                json.Add("quantity"+k++, amount.ToString());
            }

            _analitics.Event("game.craft.item.station", json);
        }

        private Cell GetOutput(string uid)
        {
            return Output.FirstOrDefault(f =>
            {
                if (f.IsEmpty()) return false;
                return f.Thing.Uid.Uid == uid;
            });
        }

        private Cell GetOutputOrEmpty(string uid)
        {
            var cell = Output.FirstOrDefault(f =>
            {
                if (f.IsEmpty()) return false;
                return f.Thing.Uid.Uid == uid;
            });

            if (cell == null)
            {
                cell = Output.FirstOrDefault(f => f.IsEmpty());
            }

            return cell;
        }
    }
}
