/*
 * A serialized item definition whose string uid is rebuilt into a ThingType after each
 * deserialization. It also carries gameplay fields for kind, use, consumption, building and stack
 * size.
 */
namespace Things.Models {
    using Things.Enums;
    using System;
    using UnityEngine;

    [Serializable]
    public class Item : ISerializationCallbackReceiver {
        public static ThingType None = new ThingType("None");

        [SerializeField] 
        private string _uid;
        /// <summary>
        /// Uid is not serialized; it stays at its default until OnAfterDeserialize wraps _uid.
        /// </summary>
        public ThingType Uid { get; private set; }
        public Enums.ThingClass Kind;
        public Enums.ThingUse Use;
        public string Icon;
        public int Rare;
        /// <summary>
        /// Lets data saved under the earlier field name in the attribute load into Calorific.
        /// </summary>
        [UnityEngine.Serialization.FormerlySerializedAs("Сalorific")]
        public int Calorific;
        public OnConsume OnConsume;
        public OnBuild OnBuild;
        public bool IsDesctructable = true;
        public int StackSize = 10;

        /// <summary>
        /// Items whose StackSize is 1 or less report as not stackable.
        /// </summary>
        public bool Stackable => StackSize > 1;

        public bool Is(ThingType thingType) {
            return Uid.Equals(thingType);
        }

        public bool Is(string thing) {
            return Uid.Uid == thing;
        }

        public void OnBeforeSerialize() {
        }

        public void OnAfterDeserialize() {
            Uid = new ThingType(_uid);
        }

        public override string ToString() {
            return _uid;
        }
    }
}
