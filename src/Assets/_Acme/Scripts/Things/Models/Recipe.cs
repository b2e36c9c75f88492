/*
 * A serialized crafting recipe: its result, required tools and ingredients, plus level, points,
 * heat, ordering and rate.
 */
namespace Things.Models {
    using System;
    using System.Linq;
    using Things.Enums;

    [Serializable]
    public class Recipe {
        public string Uid;
        public string Icon;
        public Things.Enums.RecipeClass Kind;
        public int Level;
        public int Points;
        public int Heat;
        public int Order = 50;
        /// <summary>
        /// Measured in CraftingQueue's 10 ms timestamp units, so the default of 50 means half a
        /// second per unit.
        /// </summary>
        public int Rate = 50;
        public bool IsVisible = true;
        public Ingredient Result;

        public ThingType[] Tools;
        public Ingredient[] Ingredients;

        public bool Contains(ThingType uid) {
            return Ingredients.Any(ingredient => ingredient.Thing == uid);
        }
    }
}
