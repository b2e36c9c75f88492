/*
 * An asset holding a list of thing types and an Items reference, with lookup of a single item by
 * uid.
 */
namespace Things.Models {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    [CreateAssetMenu(menuName = "Survival/ChristmasGifts", fileName = "ChristmasGifts")]
    public class ChristmasGifts : ScriptableObject {
        public List<ThingType> List;
        [SerializeField] private Items _items;

        public Item Get(ThingType uid) {
            try {
                // Returns null for Item.None; otherwise Single throws on zero or several matches,
                // and the error is logged before being rethrown.
                return uid == Item.None ? null : _items.List.Single(x => x.Uid.Equals(uid));
            }
            catch(Exception) {
                D.Error(new object[] {"[ItemDB] Can't find:", uid});
                throw;
            }
        }
    }
}
