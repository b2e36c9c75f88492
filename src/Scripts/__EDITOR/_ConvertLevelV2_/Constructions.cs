/*
 * Defines the serializable description of a buildable construction and a ScriptableObject asset
 * that lists them for lookup by uid.
 */
namespace Construct.Model
{
    using UnityEngine;
    using System;
    using System.Linq;
    
    [Serializable]
    public class Construction
    {
        public string Uid;

        [Acme.Helpers.EnumFlagsList]
        public Air Placement;

        public SectionType SectionType;

        public SectionType SupprotType;

        /// <summary>
        /// Kind is private and is exposed only through IsStructure and IsFurniture.
        /// </summary>
        [SerializeField] private ConstructionKind Kind;

        public int Allowed;

        [Header("View")] public GameObject Prefab;

        [Obsolete]
        public bool Unsteady = true;

        public string Station = string.Empty;

        public float Scale = 1;

        public bool IsStructure => Kind == ConstructionKind.Structure;
        public bool IsFurniture => Kind == ConstructionKind.Furniture;

        public Section GetSection(Location location, int angle = 0)
        {
            // The new Section gets a fresh Guid Uid from its constructor and takes its Orientation
            // from Placement; Element and Position keep their defaults.
            return new Section
            {
                X = location.X,
                Y = location.Y,
                Z = location.Z,
                Orientation = Placement,
                Angle = angle
            };
        }

        private enum ConstructionKind
        {
            Structure,
            Furniture
        }
    }

    [CreateAssetMenu(fileName = "Elements", menuName = "Survival/Elements Database")]
    public class Constructions : ScriptableObject {
        [SerializeField] private Construction[] _list;

        public Construction[] List => _list;

        public Construction Find(string uid)
        {
            try
            {
                // Single throws InvalidOperationException when no entry, or more than one entry,
                // has this uid; the catch passes it on unchanged.
                return _list.Single(x => x.Uid == uid);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public bool FindSafe(string uid, out Construction construction)
        {
            // Returns false with null when nothing matches; SingleOrDefault still throws when two
            // entries share the uid.
            construction = _list.SingleOrDefault(x => x.Uid == uid);
            return construction == null ? false : true;
        }
    }
}
