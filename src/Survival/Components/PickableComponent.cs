/*
 * Marks an object as pickable with an item uid. Destroy only deactivates and unparents it, so the
 * object can be reused; deactivation fires every OnDestroy subscriber once and then clears them.
 */
using System;
using UnityEngine;

namespace Survival.Components
{
    public class PickableComponent : MonoBehaviour
    {
        [SerializeField]
        private string _uid;

        public string Uid
        {
            set => _uid = value;
            get => _uid;
        }
        
        public bool IsPickable { set; get; }
        
        public bool Special { set; get; }

        public event Action OnDestroy = () => { };

        public void Enable()
        {
            gameObject.SetActive(true);
            // Enable and Disable expect a Collider on the same object.
            GetComponent<Collider>().enabled = true;
        }

        public void Disable()
        {
            GetComponent<Collider>().enabled = false;
        }

        public void Destroy()
        {
            gameObject.SetActive(false);
            transform.SetParent(null);
        }

        private void OnDisable()
        {
            OnDestroy();
            OnDestroy = () => { };
        }
    }
}
