/*
 * An item and recipe database asset. After deserialization it indexes items by uid string in All
 * and links each recipe's result and ingredients to their Item objects. Lookups by ThingType throw
 * when no unique match exists, while lookup by string falls back to the Trash item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Things.Enums;
using UnityEngine;

namespace Things.Models {
    [CreateAssetMenu(menuName = "Survival/Items", fileName = "Items")]
    public class Items : ScriptableObject, ISerializationCallbackReceiver {
        public List<Item> List;
        public List<Recipe> Recipes;
        [NonSerialized] public Dictionary<string, Item> All;

        public Item Get(ThingType uid) {
            try {
                return uid == Item.None ? null : List.Single(x => x.Uid.Equals(uid));
            }
            catch(Exception) {
                D.Error(new object[] {"[ItemDB] Can't find:", uid});
                throw;
            }
        }

        public Item Get(string uid) {
            var item = List.SingleOrDefault(x => x.Uid.Is(uid));
            if(item != null) return item;
            
            Debug.Log("[ItemDB] Can't find: " + uid);
            // An unknown string uid resolves to the item whose uid is Trash; Single throws if
            // there is no such item or more than one.
            item = List.Single(f => f.Uid.Is("Trash"));
            return item;
        }

        public Recipe[] GetRecipesFor(ThingType uid) {
            var list = new List<Recipe>();
            // Item.None has no recipes, so an empty array is returned.
            if (uid == Item.None) {
                return list.ToArray();
            }

            // Selects recipes that use the thing as an ingredient, not recipes that produce it.
            list.AddRange(Recipes.Where(t => t.Contains(uid)));
            return list.ToArray();
        }

        public Recipe GetRecipe(string uid) {
            try {
                return Recipes.Single(f => f.Uid == uid);
            } 
            catch(Exception) {
                // Any failure, including duplicate recipe uids, is rethrown as a
                // NullReferenceException naming the uid.
                throw new NullReferenceException("Can't find recipe: " + uid);
            }
        }

        public void OnBeforeSerialize() {
        }

        public void OnAfterDeserialize() {
            All = new Dictionary<string, Item>();
            // A later item with the same uid overwrites an earlier one in All.
            foreach(var i in List) All[i.Uid.Uid] = i;

            foreach(var r in Recipes) {
                r.Result.Item = Get(r.Result.Thing);
                foreach(var i in r.Ingredients) {
                    // Ingredients with a null or empty uid are skipped, but every result is
                    // resolved, so an unknown result uid throws during load.
                    if(string.IsNullOrEmpty(i.Thing.Uid)) continue;
                    i.Item = Get(i.Thing);
                }
            }
        }
    }
}
