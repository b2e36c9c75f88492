/*
 * Spawns pickable items from a pool on a randomized timer and places them along a line across a
 * set width. LateStep spawns a regular item once the scheduled time has passed. Each spawn
 * schedules the next one Min to Max seconds ahead, then checks whether the timed special item is
 * due. A pause freezes the remaining delay and restores it on resume. Special items that are held
 * or already in the world are tracked so that the special is not spawned again while either is
 * true.
 */
using Acme.Advertising;
using Acme.Advertising.Enums;
using Spreadsheets.Stepables;
using Survival.Components;
using Survival.Models;
using Survival.Signals;
using Survival.Views.UIView;
using System;
using System.Collections.Generic;
using UnityEngine;
using Statistics;

namespace Survival.Controllers
{
    public class PickableSpawner : ILateStepable
    {
        [Serializable]
        public class Settings
        {
            public AnimationCurve Curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
            public AnimationCurve SpecialCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
            public float Width = 100f;

            [Header("Spawn time")]
            public float Min = 4f;
            public float Max = 10f;

            /// <summary>
            /// Returns an absolute game time: at Time.time 50 with the defaults, it falls between
            /// 54 and 60.
            /// </summary>
            public float Next()
            {
                return Time.time + UnityEngine.Random.Range(Min, Max);
            }
        }

        private float _next;
        private Action<GameObject> _onSpawn;
        private readonly Settings _settings;
        private readonly PoolManager _pool;
        private readonly ItemGenerator _generator;
        private readonly Pause _onPause;
        private readonly UIHudControlsPanel _controlsPanel;
        private readonly TestSpawnPickable _spawnPickable;
        private readonly AddSpecialItem _addSpecial;
        private readonly RemoveSpecialItem _removeSpecial;
        private readonly PaidAdvertise _advertise;
        private readonly StatisticsManager _statisticsManager;

        private float _timeDifference = 0f;
        private bool _isPause;

        /// <summary>
        /// Specials now in the world; an entry is removed when its pickable component raises
        /// OnDestroy.
        /// </summary>
        List<string> _spawnedSpecialItems = new List<string>();
        /// <summary>
        /// Specials the player holds, added without duplicates and removed on the use signal.
        /// </summary>
        List<string> _specialItems = new List<string>();
        /// <summary>
        /// Earliest Time.time at which each special may spawn next.
        /// </summary>
        Dictionary<string, float> _specialSpawnTime = new Dictionary<string, float>();

        public PickableSpawner(
           Settings settings,
           ItemGenerator generator,
           PoolManager pool,
           Pause onPause,
           UIHudControlsPanel controlsPanel,
           TestSpawnPickable spawnPickable,
           AddSpecialItem getSpecial,
           RemoveSpecialItem useSpecial,
           PaidAdvertise advertise,
           StatisticsManager statisticsManager)
        {
            _onPause = onPause;
            _controlsPanel = controlsPanel;
            _spawnPickable = spawnPickable;
            _addSpecial = getSpecial;
            _removeSpecial = useSpecial;
            _advertise = advertise;
            _statisticsManager = statisticsManager;

            _settings = settings;
            _generator = generator;
            _pool = pool;
            _pool.Spawner = this;

            _next = _settings.Next();

            _generator.Initialize();

            // On pause, the time left is stored; on resume it is added to the current time. For
            // example, 3 s left at pause still leaves 3 s after a pause of any length.
            _onPause.Listen(obj =>
            {
                if (obj == true)
                {
                    _isPause = obj;
                    _timeDifference = _next - Time.time;
                }
                else
                {
                    _isPause = obj;
                    _next = _timeDifference + Time.time;
                }
            });

            _specialSpawnTime.Add("Dublon", 180f);
        }

        public string[] SpecialItems => _specialItems.ToArray();

        public void Listen(Action<GameObject> onSpawn)
        {
            _onSpawn = onSpawn;
            _spawnPickable.Listen(OnTestSpawn);
            // Every object the pool instantiates gets the PickableComponent that InstantiateItem
            // later looks up.
            _pool.Listen(OnInstantiate);
            _addSpecial.Listen(OnGetSpecial);
            _removeSpecial.Listen(OnUseSpecial);
        }

        private void OnUseSpecial(string obj)
        {
            _specialItems.Remove(obj);
        }

        private void OnGetSpecial(string obj)
        {
            if (!_specialItems.Contains(obj)) {
                _specialItems.Add(obj);
            }
        }

        private void OnTestSpawn(string obj)
        {
            InstantiateItem(_generator.Get(obj));
        }

        public void Unlisten()
        {
            _onSpawn = null;
            _pool.Unlisten();
            _spawnPickable.Unlisten(OnTestSpawn);
            _addSpecial.Unlisten(OnGetSpecial);
            _removeSpecial.Unlisten(OnUseSpecial);
        }

        private void OnInstantiate(GameObject gameObject)
		{
            gameObject.AddComponent<PickableComponent>();
        }

        public bool IsPaused => false;

        public void LateStep()
        {
            if (_isPause == false) { 
                if (_next < Time.time)
                {
                    SpawnItem();
                }
            }
        }

        private void SpawnItem()
        {
            IPickable item;
            // Regular spawns draw again until the generator returns a non-special item; specials
            // come from CheckSpecialEvent or test spawns.
            do
            {
                item = _generator.Get();
            } while (item.Special);

            InstantiateItem(item);

            CheckSpecialEvent();
        }

        public void SpawnEditor()
        {
            SpawnItem();
        }

        private bool InstantiateItem(IPickable item, Action desctroyed = null)
        {
            var gameObject = _pool.Get(item.Uid);
            var spawnedTransf = gameObject.transform;
            var pickableComp = gameObject.GetComponent<PickableComponent>();

            pickableComp.Uid = item.Uid;
            if (desctroyed != null) { 
                pickableComp.OnDestroy += desctroyed;
            }
            pickableComp.Enable();

            if (_onSpawn != null) {
                _onSpawn(gameObject);
            }

            // Items are placed at X = position × Width: 0.2 × 100 = 20 units from the centre,
            // while specials stay within ±10 at the default width.
            if (!item.Special)
            {
                spawnedTransf.localPosition = new Vector3(GetPosition() * _settings.Width, 0f, 0f);
            }
            else
            {
                pickableComp.Special = true;
                spawnedTransf.localPosition = new Vector3(GetSpecialPosition() * _settings.Width, 0f, 0f);
            }

            spawnedTransf.rotation = Quaternion.identity;

            // Every spawn, whether special or test, pushes back the next regular spawn.
            _next = _settings.Next();
            return true;
        }

        private void CheckSpecialEvent()
        {
            var itemName = "Dublon";
            // Skipped while the special is in the world or held by the player.
            if (_spawnedSpecialItems.Contains(itemName) || _specialItems.Contains(itemName)) { return; }
            var nextDublonSpawn = _specialSpawnTime[itemName];
            // The first special can appear once game time passes 180 s, checked only right after a
            // regular spawn. Later ones wait 180 s from the previous special's spawn.
            if (Time.time > nextDublonSpawn && InstantiateItem(_generator.Get(itemName), () =>
            {
                _spawnedSpecialItems.Remove(itemName);
            }))
            {
                    _specialSpawnTime[itemName] = Time.time + 180f;
                _advertise.Preload(Advertise.REWARD);
                _spawnedSpecialItems.Add(itemName);
            }
        }

        float GetPosition()
        {
            // Rejection sampling keeps a uniform position in -0.5..0.5 with probability equal to
            // the curve's value there. After ten rejections it falls back to a plain uniform draw.
            for (int i = 0; i < 10; i++)
            {
                var position = UnityEngine.Random.Range(-0.5f, 0.5f);

                if (UnityEngine.Random.value < _settings.Curve.Evaluate(position))
                {
                    return position;
                }
            }

            return UnityEngine.Random.Range(-0.5f, 0.5f);
        }

        /// <summary>
        /// The same sampling runs in the narrower -0.1..0.1 band using SpecialCurve.
        /// </summary>
        float GetSpecialPosition()
        {
            for (int i = 0; i < 10; i++)
            {
                var position = UnityEngine.Random.Range(-0.1f, 0.1f);

                if (UnityEngine.Random.value < _settings.SpecialCurve.Evaluate(position))
                {
                    return position;
                }
            }

            return UnityEngine.Random.Range(-0.1f, 0.1f);
        }
	}
}
