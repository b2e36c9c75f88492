/*
 * Declares the Zenject signals the map uses: LookAt carries a location uid, ZoomIn carries an
 * ILocation, and the rest have no payload. It also declares an installer asset that hands its
 * serialized timeline array only to MapCameraManager.
 */
using Things.Models;
using UnityEngine;
using UnityEngine.Timeline;
using Zenject;

namespace Survival.Map
{
    public class MapSignals
    {
        public class LookAt : Signal<string, LookAt> { }

        public class ZoomIn : Signal<ILocation, ZoomIn> { }

        public class ZoomOut : Signal<ZoomOut> { }
        
        public class Raft : Signal<Raft> { }
        public class Misclick : Signal<Misclick> { }
    }
    
    [CreateAssetMenu(menuName = "Timeline/Installer", fileName = "TimelinesInstaller")]
    public class TimelinesInstaller : ScriptableObjectInstaller
    {
        [SerializeField] private TimelineAsset[] _timelines;
    
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<TimelineAsset[]>().FromInstance(_timelines).WhenInjectedInto<MapCameraManager>();
        }
    }
}
