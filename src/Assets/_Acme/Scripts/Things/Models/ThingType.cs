/*
 * A value-type identifier that wraps a uid string. Equality, the == and != operators and the hash
 * all follow the string, so copies with equal text compare equal and can serve as dictionary keys.
 */
namespace Things.Models {
    using System;
    using UnityEngine;

    [Serializable]
    public struct ThingType {
        [SerializeField] private string _uid;

        public string Uid {
            get => _uid;
            set => _uid = value;
        }

        public bool Equals(ThingType other) {
            return Is(other);
        }

        public bool Is(ThingType other) {
            return _uid == other._uid;
        }

        public bool Is(string other) {
            return _uid == other;
        }

        public override string ToString() {
            return _uid;
        }

        public static bool operator ==(ThingType a, ThingType b) {
            return a.Is(b);
        }

        public static bool operator !=(ThingType a, ThingType b) {
            return !(a == b);
        }

        /// <summary>
        /// Only a boxed ThingType can be equal; any other object, including a StationUid with the
        /// same text, is unequal.
        /// </summary>
        public override bool Equals(object obj) {
            return !ReferenceEquals(null, obj) && obj is ThingType && Equals((ThingType) obj);
        }

        public override int GetHashCode() {
            // Default instances hold a null uid and hash to 0; they equal each other but not an
            // instance that wraps an empty string.
            return _uid != null ? _uid.GetHashCode() : 0;
        }

        public ThingType(string value) {
            _uid = value;
        }
    }
}
