/*
 * Sets up the game-over scene's Zenject bindings: UI helpers, a leaderboard, a signal and the
 * window managers for boxes, respawn and statistics. The statistics manager is the one the scene
 * opens with. It is wired to a CodePoint that is created at startup.
 */
using Acme.DataService;
using Acme.Gui;
using Acme.Gui.Controllers;
using Acme.Gui.Interfaces;
using Acme.Gui.Signals;
using Survival.GameOver;
using Survival.Models;
using Survival.Windows;
using Zenject;

namespace Installers
{
    public class GameOverInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            InstallHelpers();
            InstallSignals();
            InstallManagers();
            // Makes the statistics window the scene's starting window.
            EnterTo<StatisticsWindowManager>();
        }

        private void InstallSignals()
        {
            Container.Bind<SignalManager>().AsSingle();
            // Signals must be declared before anything can fire or subscribe to them;
            // SignalManager is bound first in the same method.
            Container.DeclareSignal<OnBack>();
        }

        private void InstallHelpers()
        {
            // FromComponentInHierarchy searches the loaded scene, so these components must already
            // be in it.
            Container.Bind<UIHudController>().FromComponentInHierarchy().AsSingle();
            Container.Bind<UIHudInterface>().FromComponentInHierarchy().AsSingle();
            
            Container.BindInterfacesAndSelfTo<PrefabsFactory>().AsSingle();
            Container.BindInterfacesAndSelfTo<NavigationStack>().AsSingle();
            Container.BindInterfacesAndSelfTo<WindowsController>().AsSingle();

            Container.BindInterfacesAndSelfTo<Nicknames>().AsSingle();
            // Only DictionaryDataService receives this string, so other string injections don't
            // pick it up.
            Container.Bind<string>().FromInstance("Leaderboard").WhenInjectedInto<DictionaryDataService>();
            Container.BindInterfacesAndSelfTo<Leaderboard>().AsSingle();
        }

        private void InstallManagers()
        {
            Container.BindInterfacesAndSelfTo<BoxesWindowManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<RespawnWindowManager>().AsSingle();
            // Each window manager's nested Transitions class is bound next to it as its own
            // singleton.
            Container.BindInterfacesAndSelfTo<RespawnWindowManager.Transitions>().AsSingle();

            Container.BindInterfacesAndSelfTo<StatisticsWindowManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<StatisticsWindowManager.Transitions>().AsSingle();
        }
        
        /// <summary>
        /// The conditional binding settles which IWindowManager the CodePoint gets, even when other
        /// managers also expose that interface. NonLazy builds the CodePoint at container start so
        /// it can run without being requested.
        /// </summary>
        private void EnterTo<T>() where T : IWindowManager
        {
            Container.Bind<IWindowManager>().To<T>().AsSingle().WhenInjectedInto<CodePoint<T>>();
            Container.BindInterfacesAndSelfTo<CodePoint<T>>().AsSingle().NonLazy();
        }
    }
}
