/*
 * Sets up the game scene's Zenject bindings. Each storage is described by a Settings record, and a
 * shared ContainersFactory turns those records into container views, with each consumer class
 * getting its own mix. The FromMethod lambdas only run when something is injected, so they can
 * rely on the factory binding that comes later in the method. Player, map-event and local push
 * services are bound as singletons at the end.
 */
using Containers;
using Containers.Controllers;
using static Containers.Models.Storage;
using LocalPushNotification;
using Survival.Controllers;
using Survival.MapEvents;
using Survival.Views;
using Survival.Windows;
using Survival.Windows.Panels;
using Things;
using UnityEngine;
using Zenject;

namespace Installers
{
    public class GameInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            // Size and Uid are the only fields set here; the same three records are passed to
            // every factory call below.
            var belt = new Settings {Size = 5, Uid = "Belt"};
            var backpack = new Settings {Size = 16, Uid = "Backpack"};
            var equipment = new Settings {Size = 4, Uid = "Equipment"};

            // FromMethod without a scope is transient, so each HudBeltManager injection asks the
            // factory for a new result.
            Container.Bind<CellContainer>().FromMethod(c => GetContainersFactory(c).Cell(belt))
                .WhenInjectedInto<HudBeltManager>();
            Container.Bind<IStorage>().FromMethod(c => GetContainersFactory(c).Container(backpack)).WhenInjectedInto<UIBackpackView>();
            Container.Bind<StackContainer>().FromMethod(context => GetContainersFactory(context).Stack(backpack))
                .WhenInjectedInto<InventoryObserver>();
            // Consumator and CraftingQueue get SuperStack with belt and backpack in opposite
            // orders; swapping the arguments changes what each one receives.
            Container.Bind<StackContainer>().FromMethod(context => GetContainersFactory(context).SuperStack(backpack, belt))
                .WhenInjectedInto<Consumator>();
            Container.Bind<StackContainer>().FromMethod(context => GetContainersFactory(context).SuperStack(belt, backpack))
                .WhenInjectedInto<CraftingQueue>();
            
            // This unconditional singleton serves StackContainer consumers that none of the
            // WhenInjectedInto bindings above cover.
            Container.Bind<StackContainer>().FromMethod(context => GetContainersFactory(context).SuperStack(backpack, belt)).AsSingle();
            // One CellContainer over all three storages, shared by every consumer without a more
            // specific binding.
            Container.Bind<CellContainer>().FromMethod(context => GetContainersFactory(context).MultyCell(backpack, belt, equipment)).AsSingle();
            
            // Consumers must ask for these with a matching id, for example [Inject(Id =
            // "backpack")]; with no scope, each resolve calls Container again.
            Container.Bind<IStorage>().WithId("backpack").FromMethod(context => GetContainersFactory(context).Container(backpack));
            Container.Bind<IStorage>().WithId("belt").FromMethod(context => GetContainersFactory(context).Container(belt));
            Container.Bind<IStorage>().WithId("equipment").FromMethod(context => GetContainersFactory(context).Container(equipment));
            
            Container.BindInterfacesAndSelfTo<ContainersFactory>().AsSingle();
			
            // NonLazy builds the instance when the container starts rather than at its first
            // injection.
            Container.BindInterfacesAndSelfTo<PlayerManager>().AsSingle().NonLazy();
			
            Container.BindInterfacesAndSelfTo<MapEventsManager>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<LocalPushManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<LocalPushController>().AsSingle();
            Container.BindInterfacesAndSelfTo<LocalPushAndroidProvider>().AsSingle();
        }

        /// <summary>
        /// Resolving through the context's container means every lambda above gets the single
        /// ContainersFactory.
        /// </summary>
        private static ContainersFactory GetContainersFactory(InjectContext context)
        {
            return context.Container.Resolve<ContainersFactory>();
        }
    }
}
