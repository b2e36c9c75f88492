/*
 * A map settings asset that binds three panel prefabs, the locations database and the side-panel
 * settings. It also instantiates every location prefab during install. Each location's
 * LocationView is bound under its own Uid, so code can inject a given location by id.
 */
using Acme.Helpers;
using static Containers.Models.Storage;
using Other;
using Setting.Models;
using Survival.Map;
using UnityEngine;
using Zenject;

namespace Installers
{
    [CreateAssetMenu(menuName = "Settings/Map", fileName = nameof(MapSettings))]
    public class MapSettings : ScriptableObjectInstaller
    {
        [SerializeField] private SidePanel _sidePanel;
        [SerializeField] private EventPanel _eventPanel;
        [SerializeField] private CameraPanel _mapCamPanel;
        [SerializeField] private LocationsDb _dataBase;
        [SerializeField] private SidePanelManager.Settings _side;

        public override void InstallBindings()
        {
            // FromComponentInNewPrefab with AsSingle creates one instance of the prefab the first
            // time the panel is resolved.
            Container.Bind<SidePanel>().FromComponentInNewPrefab(_sidePanel).AsSingle();
            Container.Bind<EventPanel>().FromComponentInNewPrefab(_eventPanel).AsSingle();
            Container.Bind<CameraPanel>().FromComponentInNewPrefab(_mapCamPanel).AsSingle();
            
            Container.BindInstance(_dataBase);
            Container.BindInstance(_side);

            Container.Bind<AudioPlayer>().FromComponentInHierarchy().AsSingle();

            // Unlike the lazy panel bindings, these prefabs are instantiated during
            // InstallBindings. Container.InstantiatePrefab injects into the new objects.
            foreach (var location in _dataBase.Locations)
            {
                var l = Container.InstantiatePrefab(location);
                // A prefab with no LocationView leaves c null, and reading Uid then throws.
                var c = l.GetComponent<LocationView>();
                var id = c.Uid;
                
                // Two locations with the same Uid would give two bindings for one id, so injecting
                // that id would be ambiguous.
                Container.Bind<LocationView>().WithId(id).FromInstance(l.GetComponent<LocationView>()).AsCached();
                
                l.Activate();
            }
        }
    }
}
