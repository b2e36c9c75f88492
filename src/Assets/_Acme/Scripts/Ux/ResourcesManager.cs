/*
 * Tracks harvest state for registered resource markers. Each Take with the matching use removes
 * one health point; at zero, the marker is shown empty, a random quantity of the resource's item
 * goes into the container, and a refresh time is set. On every tenth call, Step restores markers
 * whose refresh time has passed. Per-marker state lives in ResourceInstance entries, created on
 * the first Take and keyed by the marker's Uid.
 */
namespace Survival.Ux {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Containers.Controllers;
    using Things.Enums;
    using Things.Models;
    using Spreadsheets.Stepables;

    public class ResourcesManager : IStepable {
        private readonly ResourcesDataBase _db;
        private readonly StackContainer _container;
        private int _step;

        private readonly List<ResourcesId> _resourcesIds = new List<ResourcesId>();
        private readonly List<ResourceInstance> _instances = new List<ResourceInstance>();

        public ResourcesManager(ResourcesDataBase db, StackContainer container) {
            _db = db;
            _container = container;
        }

        public void Register(ResourcesId resourcesId) {
            if(!_resourcesIds.Contains(resourcesId)) _resourcesIds.Add(resourcesId);
        }

        public void Take(ResourcesId resourcesId, ThingUse use) {
            var instance = _instances.SingleOrDefault(x => x.Instance == resourcesId.Uid);
            var resource = _db.Find(resourcesId.Resource);

            if(instance == null) {
                // Health is at least 1, so a resource configured with zero health still takes one
                // use to empty.
                instance = new ResourceInstance {
                    Instance = resourcesId.Uid,
                    Resource = resourcesId.Resource,
                    Health = Math.Max(resource.Health, 1)
                };
                _instances.Add(instance);
            }

            // While a resource is refreshing, Time is not negative, so takes are ignored; the use
            // must equal the resource's Types exactly.
            if(instance.Time < 0 && use == resource.Types) {
                instance.Health--;
                if(instance.Health == 0) {
                    resourcesId.Empty();
                    instance.Time = UnityEngine.Time.time + resource.Refresh;
                    // The int overload of Range excludes its maximum, hence Max + 1: Min 1 and Max
                    // 4 yield 1 to 4.
                    _container.Put(new ThingType(resource.Item),
                        UnityEngine.Random.Range(resource.Min, resource.Max + 1));
                }
            }
        }

        public bool IsPaused => false;

        public void Step() {
            // Only every tenth call does any work, so a refill can lag up to ten steps behind its
            // time.
            if((_step += 1) % 10 != 0) return;

            var time = UnityEngine.Time.time;

            for(var i = 0; i < _instances.Count; i++) {
                if(_instances[i].Time > -1 && _instances[i].Time < time) {
                    _instances[i].Time = -1;
                    var resource = _db.Find(_instances[i].Resource);
                    // Single throws unless exactly one registered marker has this uid.
                    var item = _resourcesIds.Single(x => x.Uid == _instances[i].Instance);

                    item.Full();
                    _instances[i].Health = Math.Max(resource.Health, 1);
                }
            }
        }
    }

    public class ResourceInstance {
        public string Instance;
        public string Resource;
        public int Health;
        /// <summary>
        /// -1 marks a ready resource; any other value is the Time.time at which it refills.
        /// </summary>
        public float Time = -1;
    }

    [System.Serializable]
    public class Resource {
        public string Uid;
        public string Item;
        public ThingUse Types;
        public int Min = 1;
        public int Max =4;
        public int Refresh = 4 * 60;
        public int Health = 10;
    }
}
