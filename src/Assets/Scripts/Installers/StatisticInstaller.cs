/*
 * Declares the statistics signals and registers the statistics and observer managers as
 * singletons.
 */
using Observer;
using Zenject;
using Statistics;
using Statistics.Signals;

namespace Installers
{
    public class StatisticInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            // Signals must be declared before they are fired or subscribed.
            Container.DeclareSignal<StatisticsInc>();
            Container.DeclareSignal<StatisticsAdd>();
            Container.DeclareSignal<StatisticEvent>();

            // NonLazy creates StatisticsManager at startup; ObserverManager is built on first
            // resolve.
            Container.BindInterfacesAndSelfTo<StatisticsManager>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<ObserverManager>().AsSingle();
        }
    }
}
