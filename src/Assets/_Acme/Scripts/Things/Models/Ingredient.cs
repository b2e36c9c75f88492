/*
 * A serialized thing-and-amount pair; Item is not serialized and is filled in by Items after
 * loading.
 */
namespace Things.Models {
    using System;
    using UnityEngine;

    [Serializable]
    public class Ingredient {
        [SerializeField] public ThingType Thing;
        [NonSerialized] public Item Item;
        [SerializeField] public int Amount;
    }
}
