/*
 * Serialized per-level data: an experience value and a number of craft points.
 */
using System;

namespace Things.Models {
    [Serializable]
    public class Level {
        public float Expirience;
        public int CraftPoints;
    }
}
