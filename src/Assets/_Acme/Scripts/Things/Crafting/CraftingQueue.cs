/*
 * Validates and performs crafting against a stack container, and steps a timed queue of products
 * that hands out results one unit at a time. Check tests tools, ingredient counts and free space
 * for a recipe multiplied by an amount. Apply removes the ingredients, logs one analytics event
 * per ingredient, then calls Enqueue, which puts the scaled result straight into the container.
 * Step runs each tick: it timestamps the head product, adds one result per elapsed Rate and pops
 * the next product when the head runs out. Dequeue returns the remaining ingredients of a removed
 * product.
 */
namespace Things {
    using Containers.Controllers;

    using Survival.Signals;

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Acme.Analytics;
    using Spreadsheets.Stepables;

    using Things.Models;
    using Debug = UnityEngine.Debug;

    public class CraftingQueue : IStepable {
        /// <summary>
        /// Holds the last time read in Step, in GetTimestamp's 10 ms units; Pop copies it into
        /// _first.
        /// </summary>
        private long _time;
        private readonly AnalyticsManager _analytics;
        private readonly ItemCrafted _onItemCrafted;
        private readonly StackContainer _container;
        /// <summary>
        /// _first and _amount record the head product's start time and original unit count at pop
        /// time; Total uses both.
        /// </summary>
        private long _first = -1;
        private int _amount = -1;
        private readonly List<Product> _queue = new List<Product>();

        public CraftingQueue(StackContainer container, AnalyticsManager analytics, ItemCrafted onItemCrafted) {
            _container = container;
            _analytics = analytics;
            _onItemCrafted = onItemCrafted;
        }

        public Product Current { get; private set; }
        public float Progress { get; private set; }
        public float Total { get; private set; }
        public int Length => _queue.Count;

        public bool Check(Recipe recipe, int amount) {
            // Tools gate crafting only when the recipe lists some, and holding any one of them is
            // enough; tools are never removed.
            if(recipe.Tools.Length > 0 && !recipe.Tools.Any(t => _container.Contains(t))) {
                return false;
            }

            if(recipe.Ingredients.Any(ingredient =>
                   _container.Count(ingredient.Thing) < ingredient.Amount * amount)) {
                return false;
            }

            return _container.IsEnoughSpace(recipe.Result.Item.Uid, recipe.Result.Amount * amount);
        }

        public void Apply(Recipe recipe, int amount) {
            foreach(var ingredient in recipe.Ingredients) {
                _container.Remove(ingredient.Thing, ingredient.Amount * amount);

                var parameters = new Dictionary<string, object> {
                    { ingredient.Thing.Uid, $"{ingredient.Amount * amount}" }
                };

                _analytics.Event("game.item.use", parameters);
            }

            Enqueue(recipe, amount);
        }

        public void Enqueue(Recipe recipe, int amount) {
            _container.Put(recipe.Result.Thing, recipe.Result.Amount * amount);
        }

        /// <summary>
        /// Refunds the ingredients for the product's remaining Amount only, so a product whose
        /// Amount has reached 0 refunds nothing.
        /// </summary>
        public void Dequeue(int index = 0) {
            if(index < _queue.Count) {
                var product = _queue[index];
                _queue.RemoveAt(index);

                foreach(var ingredient in product.Recipe.Ingredients) {
                    _container.Put(ingredient.Thing, ingredient.Amount * product.Amount);
                }
            }

            Pop();
        }

        private void Pop() {
            Current = _queue.Count > 0 ? _queue[0] : null;
            if(Current == null) return;

            _first = _time;
            // A zero amount counts as 1, so the Total division in Step never divides by zero.
            _amount = Current.Amount == 0 ? 1 : Current.Amount;
            Progress = 0;
        }

        public bool IsPaused => false;

        public void Step() {
            if(_queue.Count == 0) return;

            _time = GetTimestamp();

            if(Current == null) Pop();
            // The first tick for a product only stamps its start time, so timing begins on the
            // next call.
            if(Current.Timestamp == 0) {
                Current.Timestamp = _time;
                return;
            }

            if(_time - Current.Timestamp > Current.Recipe.Rate) {
                _container.Put(Current.Recipe.Result.Thing, Current.Recipe.Result.Amount);
                Current.Amount--;

                if(Current.Amount > 0) {
                    Current.Timestamp = _time;
                }
                else {
                    // Amount is 0 here, so Dequeue refunds nothing and only pops the next product
                    // before the crafted signal fires.
                    Dequeue(0);
                    _onItemCrafted.Fire();
                }
            }
            else {
                Progress = (float) (_time - Current.Timestamp) / Current.Recipe.Rate;
                // Example: with Rate 50, _amount 4 and 100 units since _first, Total is 100/200 =
                // 0.5; a single-unit product reports 0.
                Total = _amount == 1 ? 0 : (float) (_time - _first) / (Current.Recipe.Rate * _amount);
            }
        }

        public long GetTimestamp() {
            // FILETIME counts 100 ns ticks, so dividing by 100000 gives 10 ms units; a Rate of 50
            // therefore lasts half a second.
            return DateTime.UtcNow.ToFileTimeUtc() / 100000;
        }

        public class Product {
            public long Timestamp;
            public int Amount;
            public readonly Recipe Recipe;

            public Product(Recipe recipe, int amount) {
                Recipe = recipe;
                Amount = amount;
            }
        }
    }
}
