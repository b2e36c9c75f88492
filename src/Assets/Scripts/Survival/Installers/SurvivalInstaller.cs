/*
 * Wires the survival scene's dependency-injection container. InstallBindings first declares the
 * signal types, then registers helpers, inventory activities, HUD and UI managers and gameplay
 * systems, most as single shared instances. Types bound with BindInterfacesAndSelfTo are also
 * registered under each interface they implement, which lets Zenject call lifecycle interfaces
 * such as IInitializable or ITickable on them. Components such as the HUD controller are looked up
 * in the existing scene hierarchy rather than created. The final step hands the HUD panel manager
 * to a non-lazy CodePoint as its window manager, and a static event is raised when the application
 * quits.
 */
using System;
using Acme.Ad;
using Acme.Gui;
using Acme.Gui.Controllers;
using Acme.Gui.Interfaces;
using Acme.Joys;
using Construct.Model;
using Markers;
using Other;
using Quests;
using Quests.Signals;
using Setting.Models;
using Spreadsheets.Stepables;
using Survival;
using Survival.Activities;
using Survival.Ai;
using Survival.Components;
using Survival.Controllers;
using Survival.Drawers;
using Survival.Helpers;
using Survival.Models;
using Survival.Signals;
using Survival.Ux;
using Survival.Views;
using Survival.Views.Panels;
using Survival.Widgets;
using Survival.Windows;
using Survival.Windows.Panels;
using Things;
using UnityEngine;
using UnityEngine.Audio;
using Zenject;

namespace Installers {
    public class SurvivalInstaller : MonoInstaller {
        /// <summary>
        /// Static so code can subscribe without a reference to the installer; the empty delegate
        /// initializer keeps the call in OnApplicationQuit from throwing when nobody has
        /// subscribed. Subscribers stay attached across scene loads until they remove themselves.
        /// </summary>
        public static event Action OnQuit = delegate { };

        /// <summary>
        /// Zenject calls this while building the container; these methods only register bindings.
        /// Objects are created later on first resolve, or at container start for NonLazy ones, so
        /// the call order here does not decide construction order.
        /// </summary>
        public override void InstallBindings() {
            InstallSignals();
            InstallHelpers();
            InstallPlayer();
            InstallInventory();
            InstallGui();
            EnterTo<HudPanelManager>();
        }

        private void InstallSignals() {
            Container.Bind<SignalManager>().AsSingle();
            // A signal type has to be declared in the container before it can be fired or
            // subscribed through the signal bus, so every new signal class needs a declaration in
            // this method.
            Container.DeclareSignal<Acme.Gui.Signals.OnBack>();
            Container.DeclareSignal<OnInterfaceInitialized>();

            // Creates a new GameObject carrying an AdSdk component and parents it to this
            // installer's parent transform, making it a sibling of the installer's object;
            // AsSingle gives every consumer that one component.
            Container.Bind<AdSdk>()
                .FromNewComponentOnNewGameObject()
                .UnderTransform(transform.parent)
                .AsSingle();
            Container.DeclareSignal<AddMessage>();
            Container.DeclareSignal<Die>();
            Container.DeclareSignal<Damage>();
            Container.DeclareSignal<DamageWithPosition>();
            Container.DeclareSignal<AddItem>();
            Container.DeclareSignal<BuildComplete>();
            Container.DeclareSignal<Survival.Signals.Consume>();
            Container.DeclareSignal<HideBeltBar>();
            Container.DeclareSignal<ItemCrafted>();
            Container.DeclareSignal<ResourceCollected>();
            Container.DeclareSignal<Survival.Signals.Swimming>();
            Container.DeclareSignal<Pause>();
            Container.DeclareSignal<OpenStation>();
            Container.DeclareSignal<AddExpirience>();
            Container.DeclareSignal<RecipeSelect>();
            Container.DeclareSignal<ScreenStateChange>();
            Container.DeclareSignal<BackpackClose>();
            Container.DeclareSignal<ResetBuilding>();
            Container.DeclareSignal<EventMessage>();

            //quests
            Container.DeclareSignal<QuestAwake>();
            Container.DeclareSignal<QuestStart>();
            Container.DeclareSignal<QuestFinish>();
            Container.DeclareSignal<QuestDone>();
            Container.DeclareSignal<QuestChange>();

            //marker
            Container.DeclareSignal<Markers.Signals.ListenMarker>();
            Container.DeclareSignal<Markers.Signals.UnlistenMarker>();

            //tutorials
            Container.DeclareSignal<TutorialStepDone>();
            Container.DeclareSignal<AddSpecialItem>();
            Container.DeclareSignal<RemoveSpecialItem>();

            Container.DeclareSignal<ScreenMessage>();
            Container.DeclareSignal<AddItemMessage>();

            Container.DeclareSignal<ShowStatus>();
            Container.DeclareSignal<HideStatus>();
            Container.DeclareSignal<ShowMessage>();
            Container.DeclareSignal<HideMessage>();

            Container.DeclareSignal<LowStatusSignal>();
            Container.DeclareSignal<CollectItems>();

            Container.DeclareSignal<PlayerLookAt>();

            Container.DeclareSignal<FindConstructionPlace>();

            //test
            Container.DeclareSignal<TestSpawnPickable>();
            Container.DeclareSignal<TestAdvSwitch>();
        }

        private void InstallHelpers() {
            // NonLazy constructs these at container start even if nothing injects them, so their
            // setup runs immediately instead of on first use.
            Container.BindInterfacesAndSelfTo<StepableManager>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<GameSettings>().AsSingle().NonLazy();

            // FromComponentInHierarchy searches the scene's existing objects instead of creating
            // one, so the scene must already contain this component or resolving it fails.
            Container.Bind<UIHudController>()
                .FromComponentInHierarchy()
                .AsSingle();

            Container.Bind<UIHudInterface>()
                .FromComponentInHierarchy()
                .AsSingle();

            Container.BindInterfacesAndSelfTo<PrefabsFactory>()
                .AsSingle();

            Container.BindInterfacesAndSelfTo<NavigationStack>()
                .AsSingle();

            Container.BindInterfacesAndSelfTo<WindowsController>()
                .AsSingle();

            Container.BindInterfacesAndSelfTo<PickableSpawner>()
                .AsSingle();

            Container.BindInterfacesAndSelfTo<PickablesManager>()
                .AsSingle();

            // NonLazy makes the floating items manager start with the scene even when no other
            // object requests it.
            Container.BindInterfacesAndSelfTo<FloatingItemsManager>()
                .AsSingle()
                .NonLazy();

            Container.Bind<AudioPlayer>()
                .FromComponentInHierarchy()
                .AsSingle();

            Container.BindInterfacesAndSelfTo<SharkManager>()
                .AsSingle();

            Container.BindInterfacesAndSelfTo<TutorialManager>()
                .AsSingle();

            Container.BindInterfacesAndSelfTo<WorldTimeManager>()
                .AsSingle();

            // The helper is created immediately during installation as a new root GameObject,
            // before anything is resolved; FromInstance hands every consumer this exact component.
            var helper = new GameObject("UnityHelper");
            var unityHelper = helper.AddComponent<UnityHelper>();

            Container.Bind<UnityHelper>()
                .FromInstance(unityHelper)
                .AsSingle()
                .NonLazy();

            Container.BindInterfacesAndSelfTo<QuestTextMessage>()
                .AsSingle()
                .NonLazy();
        }

        private void InstallInventory() {
            Container.BindInterfacesAndSelfTo<Caster>()
                .AsSingle();

            // Ten activities share the IActivity contract, each as one instance; consumers must
            // inject them as a collection such as List<IActivity>, because asking for a single
            // IActivity with several bindings fails.
            Container.Bind<IActivity>().To<Survival.Activities.Swimming>().AsSingle();
            Container.Bind<IActivity>().To<Nothing>().AsSingle();
            Container.Bind<IActivity>().To<Survival.Activities.Consume>().AsSingle();
            Container.Bind<IActivity>().To<Build>().AsSingle();
            Container.Bind<IActivity>().To<Pickup>().AsSingle();
            Container.Bind<IActivity>().To<Hook>().AsSingle();
            Container.Bind<IActivity>().To<Spear>().AsSingle();
            Container.Bind<IActivity>().To<Axe>().AsSingle();
            Container.Bind<IActivity>().To<Pickaxe>().AsSingle();
            Container.Bind<IActivity>().To<Fishing>().AsSingle();

            // The condition adds this binding only when HudControlsManager is being injected, so
            // its activity list includes Station and other consumers' lists do not. With no scope
            // given, Zenject's default transient scope builds a new Station for each such
            // injection.
            Container.Bind<IActivity>().To<Survival.Activities.Station>()
                .WhenInjectedInto<HudControlsManager>();

            Container.BindInterfacesAndSelfTo<Arms>().AsSingle();

            Container.BindInterfacesAndSelfTo<SelectionManager>().AsSingle();
        }

        private void InstallPlayer() {
        }

        private void InstallGui() {
            InstallUi();
            InstallUx();
        }

        private void InstallUi() {
            Container.BindInterfacesAndSelfTo<UiPointer>().AsSingle();

            Container.BindInterfacesAndSelfTo<HudPanelManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<HudControlsManager>().AsSingle();
            // Nested Transitions classes are distinct types, so each needs its own singleton
            // binding next to its owning manager.
            Container.BindInterfacesAndSelfTo<HudControlsManager.Transitions>().AsSingle();
            Container.BindInterfacesAndSelfTo<HudDamageManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<HudBeltManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<HudFishingBobber>().AsSingle();

            // These three are scene components found in the hierarchy, like the HUD controller,
            // and must exist in the scene before the container resolves them.
            Container.Bind<Movement>()
                .FromComponentInHierarchy()
                .AsSingle();
            Container.Bind<ArmsDrawer>()
                .FromComponentInHierarchy()
                .AsSingle();
            Container.Bind<BuilderPreview>()
                .FromComponentInHierarchy()
                .AsSingle();

            // The building classes are plain singletons resolved on demand; only BuilderHelper is
            // NonLazy, so it is created at start and pulls in whichever of these it depends on.
            Container.BindInterfacesAndSelfTo<Coordinates>().AsSingle();
            Container.BindInterfacesAndSelfTo<HorizontalPlane>().AsSingle();
            Container.BindInterfacesAndSelfTo<Building>().AsSingle();
            Container.BindInterfacesAndSelfTo<Builder>().AsSingle();
            Container.BindInterfacesAndSelfTo<BuilderPreviewManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<PreviewFactory>().AsSingle();
            Container.BindInterfacesAndSelfTo<BuilderHelper>().AsSingle().NonLazy();
        }

        private void InstallUx() {
            Container.BindInterfacesAndSelfTo<HealthManager>().AsSingle();

            Container.BindInterfacesAndSelfTo<LowStatusManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<LowStatusManager.Transitions>().AsSingle();

            Container.BindInterfacesAndSelfTo<StatusSignals>().AsSingle();
            Container.BindInterfacesAndSelfTo<TextMessageSignals>().AsSingle();

            Container.BindInterfacesAndSelfTo<StatusManager>().AsSingle();

            Container.BindInterfacesAndSelfTo<PlayerStatus>().AsSingle();

            Container.BindInterfacesAndSelfTo<PauseManager>().AsSingle();

            Container.BindInterfacesAndSelfTo<CraftingManager>().AsSingle();

            // NonLazy makes the backpack manager exist from scene start, while its Transitions
            // companion is only built when requested.
            Container.BindInterfacesAndSelfTo<BackpackManager>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<BackpackManager.Transitions>().AsSingle();

            // Two implementations share the IBackpack contract, so like the activities they must
            // be injected as a collection.
            Container.Bind<IBackpack>().To<InventoryInfoManager>().AsSingle();
            Container.Bind<IBackpack>().To<ChestManager>().AsSingle();

            Container.BindInterfacesAndSelfTo<DragInventoryManager>().AsSingle();

            Container.BindInterfacesAndSelfTo<ManufactureManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<ManufactureManager.Transitions>().AsSingle();

            Container.BindInterfacesAndSelfTo<ChristmasManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<ChristmasManager.Transitions>().AsSingle();
            Container.BindInterfacesAndSelfTo<FabricManager>().AsSingle();

            Container.BindInterfacesAndSelfTo<CollectorManager>().AsSingle();

            Container.BindInterfacesAndSelfTo<RecipesManager>().AsSingle();

            Container.BindInterfacesAndSelfTo<CraftInfoManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<CraftInfoManager.Transitions>().AsSingle();

            Container.BindInterfacesAndSelfTo<ThirstHungerAlertManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<ThirstHungerAlertManager.Transitions>().AsSingle();

            Container.BindInterfacesAndSelfTo<HpAlertManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<HpAlertManager.Transitions>().AsSingle();

            Container.BindInterfacesAndSelfTo<AlertPopupManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<StationManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<StationManager.Transitions>().AsSingle();

            Container.BindInterfacesAndSelfTo<HudQuestManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<QuestSignals>().AsSingle();

            Container.BindInterfacesAndSelfTo<ExpirienceManager>().AsSingle();

            // DeathController is NonLazy so it exists from the start even though nothing may
            // request it directly.
            Container.BindInterfacesAndSelfTo<DeathController>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<SaveGameManager>().AsSingle();

            Container.BindInterfacesAndSelfTo<MovementController>().AsSingle();

            Container.BindInterfacesAndSelfTo<PlayerStatusManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<Consumator>().AsSingle();

            Container.BindInterfacesAndSelfTo<CraftingQueue>().AsSingle();

            Container.BindInterfacesAndSelfTo<ResourcesManager>().AsSingle();

            Container.BindInterfacesAndSelfTo<QuestManager>().AsSingle();

            // The console, inventory observer, marker manager and map events manager below are all
            // NonLazy, so each is built at container start.
            Container.BindInterfacesAndSelfTo<ConsoleManager>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<InventoryObserver>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<HudMarkerManager>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<Survival.MapEvents.MapEventsManager>().AsSingle().NonLazy();
        }

        /// <summary>
        /// The generic constraint requires T to implement IWindowManager. WhenInjectedInto limits
        /// this IWindowManager binding to CodePoint&lt;T&gt;, so that CodePoint receives a T while
        /// other requests for IWindowManager are not served by this binding. NonLazy then creates
        /// the CodePoint at container start.
        /// </summary>
        private void EnterTo<T>() where T : IWindowManager {
            Container.Bind<IWindowManager>()
                .To<T>()
                .AsSingle()
                .WhenInjectedInto<CodePoint<T>>();

            Container.BindInterfacesAndSelfTo<CodePoint<T>>()
                .AsSingle()
                .NonLazy();
        }

        /// <summary>
        /// Unity message sent to MonoBehaviours before the application exits; it forwards the event
        /// to every OnQuit subscriber.
        /// </summary>
        private void OnApplicationQuit() {
            OnQuit();
        }

        /// <summary>
        /// Adds a Clear entry to this component's context menu in the Unity editor. It deletes
        /// every PlayerPrefs key and saves at once so the deletion persists on disk.
        /// </summary>
        [ContextMenu("Clear")] void ClearPrefs() {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
        }
    }
}
