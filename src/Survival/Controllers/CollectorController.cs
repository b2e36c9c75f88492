/*
 * Collects pickable items that enter its trigger: an object tagged "Item" with a PickableComponent
 * is looked up in PickablesManager, each of its entries is fired as a CollectItems signal carrying
 * this collector's Uid, the item and its count, and the pickable is then deactivated. Special
 * pickables are left untouched.
 */
using System;
using System.Linq;
using Things.Models;
using UnityEngine;
using Zenject;

namespace Survival.Controllers
{
    public class CollectorController : MonoBehaviour
    {
        [HideInInspector]
        public string Uid;

        [Inject]
        private PickablesManager _pickables;
        [Inject]
        private Items _db;

        [Inject]
        private Signals.CollectItems _collect;

        private void OnTriggerEnter(Collider other)
        {
           if (other.gameObject.CompareTag("Item"))
            {
                var component = other.transform.GetComponent<Components.PickableComponent>();
                if (component != null)
                {
                    if (OnCollect(component))
                    {
                        component.Destroy();
                    }
                }
            }
        }

        public bool OnCollect(Components.PickableComponent component)
        {
            if (!component.Special)
            {
                var model = _pickables.Get(component.Uid);
                // Entries are copied to a list before any signal fires.
                var list = model.GetEntries().ToList();
                foreach (var entry in list)
                {
                    var item = _db.Get(entry.Uid);
                    _collect.Fire(Uid, item, entry.Count);
                }

                return true;
            }

            // Returning false keeps OnTriggerEnter from deactivating the pickable.
            return false;
        } 
    }
}
