/*
 * Serialized build data holding a single element name string.
 */
namespace Things.Models {
    using UnityEngine;

    [System.Serializable]
    public class OnBuild {
        public string Element;
    }
}
