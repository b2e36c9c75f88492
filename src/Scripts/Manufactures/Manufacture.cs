/*
 * Converts input cells into output cells over time according to a recipe. Execute accumulates
 * elapsed time in Progress, and CalculateSteps caps the cycles by both the available ingredients
 * and the output room. Produce removes count times each Consume amount, adds count times each
 * Result amount, fires the onCraft callback per result and sends one analytics event.
 * RecipeIsActual also requires every Consume ingredient to be present in sufficient quantity.
 * Recipe, Input, Output and Progress must be set before Execute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acme.Analytics;
using Containers.Models;
using Survival.Models;
using Things.Models;
using UnityEngine;

namespace Manufactures
{
    public class Manufacture : IManufacture
    {
        private readonly string _name;
        private readonly AnalyticsManager _analitics;
        /// <summary>
        /// Called once per result ingredient on each batch, with the item uid and the total added.
        /// </summary>
        private readonly Action<string, int> _onCraft;

        private int _oldAmount;

        public Manufacture(string name, AnalyticsManager analitics, Action<string, int> onCraft)
        {
            _name = name;
            _analitics = analitics;
            _onCraft = onCraft;
        }

        public long Estimaged => Duration - Progress.Value;
        public float Percentage => Progress.Value / (float) Duration;

        public int Duration => Recipe == null ? 0 : Recipe.Duration;

        public StationRecipe Recipe { get; set; }

        public Cell[] Input { get; set; }
        public Cell[] Output { get; set; }

        public LongEntry Progress { get; set; }

        /// <summary>
        /// False as soon as a consume ingredient has no non-empty input cell or fewer than one
        /// Amount of it.
        /// </summary>
        private bool IsInputActual
        {
            get
            {
                foreach (var ingredient in Recipe.Consume)
                {
                    var input = GetInput(ingredient.Thing.Uid);
                    if (input == null) return false;
                    if (input.Quantity < ingredient.Amount) return false;
                }

                return true;
            }
        }

        private bool IsOtputFit
        {
            get
            {
                foreach (var ingredient in Recipe.Result)
                {
                    var output = GetOutput(ingredient.Thing.Uid);
                    if (output == null) continue;
                    if (output.Quantity + ingredient.Amount > ingredient.Item.StackSize) return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Whole cycles are (delta + Progress) / Duration; at or above the cap, exactly the cap is
        /// produced and the time it needed is returned. Duration 5, Progress 2, delta 14 and cap 3
        /// return 15 - 2 = 13. Below the cap, Progress keeps the remainder, and with -1 delta is
        /// returned untouched.
        /// </summary>
        public int Execute(int delta)
        {
            var steps = CalculateSteps();
            if (steps > -1)
            {
                var portions = (int) (delta + Progress.Value) / Recipe.Duration;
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

        /// <summary>
        /// Input is taken before output is filled, and both are scaled by the same count.
        /// </summary>
        private void Produce(int count)
        {
            RemoveInput(count);
            SetOutput(count);
        }

        private bool IsActual()
        {
            return IsInputActual && IsOtputFit;
        }

        /// <summary>
        /// Example: wood with Amount 2 and 7 in stock gives an input cap of 3. A plank result with
        /// Amount 1, StackSize 10 and 4 stored has room for 6, and pairing it with that input cap
        /// gives min(1 * 3, 6) = 3, which is returned. Any missing or short input, or a result with
        /// no cell or no room for one Amount, yields -1. An empty Consume or Result list makes Min
        /// throw.
        /// </summary>
        private int CalculateSteps()
        {
            var inputSteps = new int[Recipe.Consume.Length];
            var outputSteps = new List<int>();
            for (var i = 0; i < Recipe.Consume.Length; i++)
            {
                var ingredient = Recipe.Consume[i];
                var input = GetInput(ingredient.Thing.Uid);
                if (input == null) return -1;
                if (input.Quantity < ingredient.Amount)
                {
                    return -1;
                }

                inputSteps[i] = input.Quantity / ingredient.Amount;
            }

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
                foreach (var step in inputSteps)
                {
                    var outputStep = lack / ingredient.Amount;
                    var steps = Mathf.Min(ingredient.Amount * step, outputStep);
                    outputSteps.Add(steps);
                }
            }

            return Mathf.Min(inputSteps.Min(), outputSteps.Min());
        }

        public void Reset()
        {
            Progress.Value = 0;
        }

        public bool RecipeIsActual()
        {
            return Recipe != null && IsInputActual;
        }

        /// <summary>
        /// Each result's cell gets count * Amount. An empty cell is claimed with Set, and an
        /// occupied one grows by Add.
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
            
            foreach (var ingredient in Recipe.Result)
            {
                var cell = GetOutputOrEmpty(ingredient.Thing.Uid);
                var amount = count * ingredient.Amount;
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
                _onCraft.Invoke(ingredient.Item.Uid.Uid, amount);
            }

            _analitics.Event("game.craft.item.station", json);
        }

        /// <summary>
        /// Consume ingredients whose cell is not found are skipped; each found cell loses count *
        /// Amount.
        /// </summary>
        private void RemoveInput(int count)
        {
            foreach (var ingredient in Recipe.Consume)
            {
                var cell = GetInput(ingredient.Thing.Uid);

                if (cell == null) continue;
                
                cell.Remove(count * ingredient.Amount);
            }
        }

        private Cell GetInput(string uid)
        {
            return Input.FirstOrDefault(f =>
            {
                if (f.IsEmpty()) return false;
                return f.Thing.Uid.Uid == uid;
            });
        }

        private Cell GetOutput(string uid)
        {
            return Output.FirstOrDefault(f =>
            {
                if (f.IsEmpty()) return false;
                return f.Thing.Uid.Uid == uid;
            });
        }

        /// <summary>
        /// Returns the existing stack of this uid first, then the first empty cell, otherwise null.
        /// </summary>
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
