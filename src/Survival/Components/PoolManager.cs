/*
 * Hands out pooled GameObjects per prefab uid: Get reuses the first inactive instance in that
 * uid's list or instantiates a new one through the Zenject container so its injections run,
 * reparents it under the pool keeping its local transform values, and reports only newly created
 * objects to the single listener. Get does not activate a reused object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace Survival.Components
{
    // инстанциирует объекты реквест с пула
    public class PoolManager : MonoBehaviour
    {
        public Controllers.PickableSpawner Spawner { get; set; }
        
        [Inject] private IPrefabProvider _provider;
        
        [Inject] private DiContainer _diContainer;

        private Action<GameObject> _onInstantiate;

        private readonly  Dictionary<string, List<GameObject>> _dictionary = new  Dictionary<string, List<GameObject>>();

        private void Start()
        {
            transform.SetAsLastSibling();
            // Preallocates room for 100 children in the hierarchy to cut reallocation as pooled
            // objects are added.
            transform.hierarchyCapacity = 100;
        }
        
        /// <summary>
        /// Replaces any earlier listener; only one is kept.
        /// </summary>
        public void Listen(Action<GameObject> onInstantiate)
        {
            _onInstantiate = onInstantiate;
        }
        
        public void Unlisten()
        {
            _onInstantiate = null;
        }

        public GameObject Get(string uid)
        {
            var list = Find(uid);
            var find = list.FirstOrDefault((x) => !x.activeSelf);
            if (find == null)
            {
                find = _diContainer.InstantiatePrefab(_provider.Get(uid));
                find.transform.SetParent(transform, false);
                list.Add(find);
                
                _onInstantiate?.Invoke(find);
            }
            else
            {
                find.transform.SetParent(transform, false);
            }

            return find;
        }

        private List<GameObject> Find(string uid)
        {
            // Lists are created lazily per uid and never shrink.
            if (!_dictionary.ContainsKey(uid))
            {
                _dictionary[uid] = new List<GameObject>();
            }

            return _dictionary[uid];
        }
    }
}
