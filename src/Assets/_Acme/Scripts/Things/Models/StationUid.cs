/*
 * A serializable identifier that wraps a string. Equality, both operators and the hash all compare
 * or hash that string, so two instances with equal text are equal.
 */
using System;
using UnityEngine;

namespace Things.Models {
    [Serializable]
    public class StationUid {
        [SerializeField] private string _uid;

        public string Uid {
            get => _uid;
            set => _uid = value;
        }

        public bool Equals(StationUid other) {
            return _uid == other._uid;
        }

        public bool Is(StationUid other) {
            return _uid == other._uid;
        }

        public bool Is(string other) {
            return _uid == other;
        }

        public override string ToString() {
            return _uid;
        }

        /// <summary>
        /// Both operands must be non-null, because Is reads other._uid and is called on a.
        /// </summary>
        public static bool operator ==(StationUid a, StationUid b) {
            return a.Is(b);
        }

        public static bool operator !=(StationUid a, StationUid b) {
            return !(a == b);
        }

        public override bool Equals(object obj) {
            return !ReferenceEquals(null, obj) && obj is StationUid && Equals((StationUid) obj);
        }

        public override int GetHashCode() {
            // A null uid hashes to 0, which is consistent with two null uids comparing equal.
            return _uid != null ? _uid.GetHashCode() : 0;
        }

        public StationUid(string value) {
            _uid = value;
        }
    }
}
