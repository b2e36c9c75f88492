/*
 * Sets up the map scene's Zenject bindings. Signals are declared first, then the helpers and time
 * and tutorial managers. Next MapManager is wired as the entry window through StringCodePoint, and
 * last come the panels, announcements, map pan, markers and one ILocation controller per location
 * id. An editor menu entry on the installer clears saved player prefs.
 */
using Acme.Ad;
using Acme.Gui;
using Acme.Gui.Controllers;
using Acme.Gui.Interfaces;
using Acme.Gui.Signals;
using Other;
using Quests;
using Setting.Models;
using Survival.Controllers;
using Survival.Map;
using Survival.Signals;
using Survival.Views;
using Survival.Windows;
using UnityEngine;
using UnityEngine.Playables;
using Zenject;

namespace Installers
{
    public class MapInstaller : MonoInstaller
    {
        /// <summary>
        /// Assigned in the inspector and handed to the container below as a single shared instance.
        /// </summary>
        [SerializeField] private Dummy _dummy;

        public override void InstallBindings()
        {
            InstallSignals();
            InstallHelpers();
            // Calling this before InstallGui is fine, because bindings are only resolved after
            // every install method has run.
            EnterTo<MapManager>();
            InstallGui();
        }

        private void InstallSignals()
        {
            Container.Bind<SignalManager>().AsSingle();
            
            Container.DeclareSignal<OnBack>();
            Container.DeclareSignal<Pause>();
            
            // The ad SDK gets its own new GameObject, parented under this installer's parent
            // transform.
            Container.Bind<AdSdk>().FromNewComponentOnNewGameObject().UnderTransform(transform.parent).AsSingle();
            
            Container.DeclareSignal<MapSignals.LookAt>();
            Container.DeclareSignal<MapSignals.ZoomIn>();
            Container.DeclareSignal<MapSignals.ZoomOut>();
            Container.DeclareSignal<MapSignals.Raft>();
            Container.DeclareSignal<MapSignals.Misclick>();
        }

        private void InstallHelpers()
        {
            // NonLazy creates GameSettings when the container starts, before anything asks for it.
            Container.BindInterfacesAndSelfTo<GameSettings>().AsSingle().NonLazy();
            
            Container.BindInterfacesAndSelfTo<PrefabsFactory>().AsSingle();
            Container.BindInterfacesAndSelfTo<NavigationStack>().AsSingle();
            Container.BindInterfacesAndSelfTo<WindowsController>().AsSingle();

            Container.BindInterfacesAndSelfTo<EventRewardManager>().AsSingle();
            
            Container.BindInterfacesAndSelfTo<MapCameraManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<TutorialManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<WorldTimeManager>().AsSingle().NonLazy();
            
            // NonLazy makes the container resolve the scene instance at startup, which injects
            // into it even though no class requests it.
            Container.Bind<Dummy>().FromInstance(_dummy).AsSingle().NonLazy();
        }
        
        private void InstallGui()
        {
            InstallUx();
            InstallLocations();
        }

        private void InstallUx()
        {
            Container.BindInterfacesAndSelfTo<PauseManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<UpdatesAnnounceManager>().AsSingle();
            
            Container.BindInterfacesAndSelfTo<EventPanelManager>().AsSingle();
            // Each manager's nested Transitions class is bound right after it as a separate
            // singleton.
            Container.BindInterfacesAndSelfTo<EventPanelManager.Transitions>().AsSingle();
            
            Container.BindInterfacesAndSelfTo<SidePanelManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<SidePanelManager.Transitions>().AsSingle();
            // The same MapManager singleton is shared with the IWindowManager binding made in
            // EnterTo.
            Container.BindInterfacesAndSelfTo<MapManager>().AsSingle();
            
            // NonLazy so the announce manager exists from startup, even when nothing injects it.
            Container.BindInterfacesAndSelfTo<AnnounceManager>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<AnnounceManager.Transitions>().AsSingle();
            
            // These components are looked up in the loaded scene, so the scene must contain them.
            Container.Bind<PlayableDirector>().FromComponentInHierarchy().AsSingle();
            Container.Bind<UIHudInterface>().FromComponentInHierarchy().AsSingle();
            
            Container.Bind<MapPanView>().FromComponentInHierarchy().AsSingle();
            Container.BindInterfacesAndSelfTo<MapPanController>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<MarkerManager>().AsSingle();

            Container.BindInterfacesAndSelfTo<LocationFactory>().AsSingle();
        }

        private void InstallLocations()
        {
            // Each id must match the id used at the injection site; a lookup with an id that isn't
            // listed here fails to resolve.
            Container.Bind<ILocation>().WithId("Islands").To<IslandsLocationController>().AsSingle();
            Container.Bind<ILocation>().WithId("Temple").To<TempleLocationController>().AsSingle();
            Container.Bind<ILocation>().WithId("BoatIsland").To<BoatLocationController>().AsSingle();
            Container.Bind<ILocation>().WithId("House").To<HouseLocationController>().AsSingle();
            Container.Bind<ILocation>().WithId("Raft").To<RaftLocationController>().AsSingle();
        }

        /// <summary>
        /// StringCodePoint is only given MapManager as its IWindowManager. Because T must also
        /// implement IOpen&lt;string&gt;, the code point can open it with a string argument.
        /// </summary>
        private void EnterTo<T>() where T : IWindowManager, IOpen<string>
        {
            Container.Bind<IWindowManager>().To<T>().AsSingle().WhenInjectedInto<StringCodePoint<T>>();
            Container.BindInterfacesAndSelfTo<StringCodePoint<T>>().AsSingle().NonLazy();
        }
        
        /// <summary>
        /// Run from the component's inspector menu; it erases every saved PlayerPrefs key, not just
        /// the map's.
        /// </summary>
        [ContextMenu("Clear")]
        private void ClearPrefs()
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
        }
    }
}
