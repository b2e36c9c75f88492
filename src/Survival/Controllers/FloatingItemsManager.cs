/*
 * Drifts spawned floating items along -Speed every frame: each instance reported by
 * PickableSpawner gets a FloatingItemComponent and joins the list, Tick shifts its local position,
 * and an item is dropped and deactivated once its local z passes -Distance or it is already
 * inactive. Nothing moves while the pause signal is true.
 */
using System;
using System.Collections.Generic;
using Survival.Components;
using UnityEngine;
using Zenject;

namespace Survival.Controllers
{
    public class FloatingItemsManager : ITickable
    {
        [Serializable]
        public class Settings
        {
            public Vector3 Speed = new Vector3(0,0,1);
            public float Distance = 80;
        }

        private readonly Settings _settings;
        private readonly PickableSpawner _spawner;
        private readonly Signals.Pause _onPause;

        private bool _isPause;
        
        private readonly List<FloatingItemComponent> _items = new List<FloatingItemComponent>();
        
        private readonly List<FloatingItemComponent> _remove = new List<FloatingItemComponent>();

        public FloatingItemsManager(Settings settings, PickableSpawner spawner, Signals.Pause onPause)
        {
            _settings = settings;
            _spawner = spawner;
            _onPause = onPause;

            _spawner.Listen(OnSpawn);
            _onPause.Listen(b => _isPause = b);
        }

        private void OnSpawn(GameObject instance)
        {
            var dep = instance.GetComponent<FloatingItemComponent>();
            if (dep == null)
                dep = instance.AddComponent<FloatingItemComponent>();
            
            _items.Add(dep);

            dep.IsFloating = true;
        }

        public bool IsPaused => true;

        public void Tick()
        {
            if(_isPause)
                return;
            var delta = _settings.Speed * Time.deltaTime; 
            foreach (var item in _items)
            {
                var pos = item.Position;

                // With the defaults, Speed (0,0,1) and Distance 80, an item starting at z 0 is
                // removed after 80 seconds of unpaused time.
                if (pos.z < -_settings.Distance || !item.IsActive)
                {
                    // Removal is deferred to the second loop because changing _items inside the
                    // foreach would throw.
                    _remove.Add(item);
                    continue;
                }

                // Items with IsFloating false stay in the list and are still removed once they go
                // inactive.
                if (item.IsFloating)
                {
                    item.Position = pos - delta;
                }
            }

            foreach (var dep in _remove)
            {
                _items.Remove(dep);
                dep.gameObject.SetActive(false);
            }
            
            _remove.Clear();
        }
    }
}
