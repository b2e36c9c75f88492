/*
 * Flags and exposes the local position of an object moved by FloatingItemsManager; IsActive reads
 * activeSelf, not activeInHierarchy.
 */
using UnityEngine;

namespace Survival.Components
{
    public class FloatingItemComponent : MonoBehaviour
    {
        public bool IsFloating { get; set; }
        
        public bool IsActive => gameObject.activeSelf;

        public Vector3 Position
        {
            set => transform.localPosition = value;
            get => transform.localPosition;
        }
    }
}
