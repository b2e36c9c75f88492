/*
 * Wraps a construction identifier string in a Unity-serializable class whose equality, hash and
 * string form all come from that string, so separate instances holding the same text compare equal
 * with ==, with Equals and as dictionary keys.
 */
namespace Things.Models
{
    using UnityEngine;
    
    [System.Serializable]
    public class ConstructionUid
    {
        [SerializeField] private string _uid;

        public string Uid
        {
            get => _uid;
            set => _uid = value;
        }

        public ConstructionUid(string value)
        {
            _uid = value;
        }

        /// <summary>
        /// Compares the stored strings only and expects a non-null argument; operator == screens
        /// out nulls before calling Is.
        /// </summary>
        public bool Equals(ConstructionUid other)
        {
            return _uid == other._uid;
        }


        public bool Is(ConstructionUid other)
        {
            return _uid == other._uid;
        }

        public bool Is(string other)
        {
            return _uid == other;
        }

        public override string ToString()
        {
            return _uid;
        }

        public static bool operator ==(ConstructionUid a, ConstructionUid b)
        {
            // The same reference, including both null, is equal; exactly one null is unequal;
            // otherwise the strings decide.
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
            return a.Is(b);
        }

        public static bool operator !=(ConstructionUid a, ConstructionUid b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is ConstructionUid && Equals((ConstructionUid) obj);
        }

        public override int GetHashCode()
        {
            // A null id hashes to 0, which stays consistent with Equals treating two null ids as
            // equal.
            return _uid != null ? _uid.GetHashCode() : 0;
        }
    }
}
