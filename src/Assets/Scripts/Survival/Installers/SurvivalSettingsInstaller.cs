/*
 * Inspector-configured asset that supplies the survival scene's data and tuning values to the
 * container. Each serialized field is filled in the editor, and InstallBindings registers most of
 * them as the exact instance under its own type, so consumers inject them by type and two fields
 * of one type would clash. The pool prefab is instantiated on first request, item prefabs are
 * exposed only through IPrefabProvider, and each status settings entry is wrapped in its own
 * Status. The station data receives the item table directly.
 */
using Acme.Joys;
using Construct.Model;
using Other;
using Other.ScriptableObject;
using Quests;
using Setting.ScriptableObject;
using Survival;
using Survival.Activities;
using Survival.Components;
using Survival.Controllers;
using Survival.Models;
using Survival.Ux;
using Things.Models;
using UnityEngine;
using UnityEngine.Audio;
using Zenject;

namespace Installers {
    /// <summary>
    /// The attribute adds a Settings &gt; Survival Settings entry to the asset creation menu, which
    /// creates this installer as a ScriptableObject asset.
    /// </summary>
    [CreateAssetMenu(menuName = "Settings/Survival Settings", fileName = "SurvivalSettings")]
    public class SurvivalSettingsInstaller : ScriptableObjectInstaller<SurvivalSettingsInstaller> {
        [Header("Player")]
        [SerializeField] JoysPlayer _player;
        [SerializeField] MovementController.Settings _motion;
        /// <summary>
        /// Each entry in this array becomes its own Status binding during installation.
        /// </summary>
        [SerializeField] Status.Settings[] _stats;

        [SerializeField] StartIngridients _startIngredient;

        [SerializeField] PlayerLevels _playerLevels;

        [Header("Quests")]
        [SerializeField] QuestsDatabase _questsData;

        [Header("Inventory")]
        [SerializeField] Items _items;
        [SerializeField] ArmsData _armsData;

        [SerializeField] Pickables _pickables;
        [SerializeField] ResourcesDataBase _resources;
        [SerializeField] Stations _stations;

        [Header("Buildings")]
        [SerializeField] Coordinates.Settings _construction;
        [SerializeField] Constructions _constructions;

        [Header("Floating")]
        [SerializeField] FloatingItemsManager.Settings _floating;
        [SerializeField] PoolManager _pool;
        [SerializeField] PickableSpawner.Settings _spawner;

        [SerializeField] ItemPrefabs _itemPrefabs;
        [SerializeField] ItemGenerator _generator;

        [SerializeField] AudioMixer _mixer;

        [Header("Raycaster")]
        [SerializeField] Pickup.Settings _pickupSettings;
        [SerializeField] Survival.Activities.Station.Settings _stationSettings;

        [Header("----- Time -----")]
        [SerializeField] WorldTime _worldTime;

        [Header("----- Graphics -----")]
        [SerializeField] GraphicsSetting _graphics;

        [Header("----- Link -----")]
        [SerializeField] DescriptionBase _descriptionBase;

        [Header("----- Christmas -----")]
        [SerializeField] ChristmasGifts _christmasGifts;

        [Header("----- Other ------")]
        [SerializeField] EventParams _eventParams;

        /// <summary>
        /// Read-only accessors for code holding the asset itself; _items is not bound into the
        /// container here, so these properties and the station wiring are how it is reached.
        /// </summary>
        public Items Items => _items;
        public Constructions Buildings => _constructions;
        public Stations Stations => _stations;

        public override void InstallBindings() {
            Container.BindInstance(_playerLevels);

            Container.BindInstance(_motion);
            Container.BindInstance(_startIngredient);

            Container.BindInstance(_questsData);

            Container.BindInstance(_player);

            Container.BindInstance(_construction);
            Container.BindInstance(_constructions);

            Container.BindInstance(_armsData);
            Container.BindInstance(_pickables);
            Container.BindInstance(_resources);
            Container.BindInstance(_stations);

            Container.BindInstance(_floating);

            // On first resolve the prefab is instantiated and its PoolManager component is taken
            // and shared; the prefab must carry that component.
            Container
                .Bind<PoolManager>()
                .FromComponentInNewPrefab(_pool)
                .AsSingle();

            Container.BindInstance(_generator);
            // Registered only under IPrefabProvider, so consumers have to ask for the interface
            // rather than ItemPrefabs.
            Container.Bind<IPrefabProvider>().FromInstance(_itemPrefabs).AsSingle();

            Container.BindInstance(_spawner);

            Container.BindInstance(_mixer);

            Container.BindInstance(_pickupSettings);
            Container.BindInstance(_stationSettings);

            Container.BindInstance(_worldTime);

            Container.BindInstance(_graphics);

            Container.BindInstance(_descriptionBase);
            Container.BindInstance(_christmasGifts);
            Container.BindInstance(_eventParams);

            // Every install creates fresh Status objects, one per entry. All of them share the
            // Status contract, so with two or more entries consumers must inject a list, and an
            // empty array binds none.
            foreach (var stat in _stats)
                Container.BindInstance(new Status(stat));

            // Called directly on each install rather than through the container, so the stations
            // asset receives the item table before any consumer resolves it.
            _stations.Inject(_items);
        }
    }
}
