/*
 * Holds serialized references to prefabs for HUD windows, panels, the environment and gameplay
 * drawers, and registers them with the Zenject container when the installer runs. Window prefabs
 * go through two helpers. Each helper hands the raw prefab only to a generic factory
 * (UiControllerFactory or UiInterfaceFactory) and binds the window type itself to a single
 * instance that factory produces. The remaining prefabs are instantiated directly by the container
 * as singletons. Sun is the only binding created eagerly; everything else is built on first
 * resolve.
 */
using Acme.Gui;
using InteractableInterface.View;
using Markers;
using Other;
using Survival.Ai;
using Survival.Controllers;
using Survival.Drawers;
using Survival.Map;
using Survival.Views;
using Survival.Views.Panels;
using Survival.Views.UIPanels;
using Survival.Widgets;
using UnityEngine;
using Zenject;

namespace Installers
{
    /// <summary>
    /// The attribute lets this installer asset be created from the editor's Create menu, so its
    /// fields are filled in the Inspector.
    /// </summary>
    [CreateAssetMenu(menuName = "Survival/Settings", fileName = "PrefabsInstaller")]
    public class PrefabsInstaller : ScriptableObjectInstaller<PrefabsInstaller>
    {
        /// <summary>
        /// Headers only group fields in the Inspector. Any field left unassigned stays null, and
        /// its binding then resolves to a null prefab.
        /// </summary>
        [Header("Windows")]
        [SerializeField] private HudPanelView _hudPanel = default;
        [SerializeField] private UIBackpackView _backpack = default;
        [SerializeField] private UICraftingView _craftingView = default;
        [SerializeField] private UIHudQuestPanel _questPanel = default;
        [SerializeField] private UIUpdatesAnnounceView _updatesAnounce = default;
        [SerializeField] private UIHudMarkerView _hudMarker = default;
        [SerializeField] private UIPauseView _pause = default;
        [SerializeField] private Survival.Views.UIView.UIThirstHungerAlertView _thirstHungerAlert = default;
        [SerializeField] private Survival.Views.UIView.UIHpAlertView _hpAlertView = default;
        [SerializeField] private Survival.Views.UIView.UIAlertPopup _alertPopup = default;

        [Header(" Player Interface ")]
        [SerializeField] private Survival.Views.UIView.UIHudControlsPanel _hudControls = default;
        [SerializeField] private UIHudDamagePanel _hudDamage = default;
        [SerializeField] private UIHudBeltPanel _hudBelt = default;
        [SerializeField] private UIHudStatusBar _healthBar = default;



        [Header("Panels")]
        [SerializeField] private UIInventoryPanel _inventory = default;
        [SerializeField] private UIDragItem _dragItem = default;
        [SerializeField] private UIChestPanel _chest = default;
        [SerializeField] private UIManufacturePanel _manufacture = default;
        [SerializeField] private UIFabricPanel _fabric = default;
        [SerializeField] private UICollectorPanel _collector = default;
        [SerializeField] private UIRecipesPanel _recipes = default;
        [SerializeField] private UICraftInfoPanel _craftInfo = default;
        [SerializeField] private UIInventoryInfoPanel _inventoryInfo = default;
        [SerializeField] private UIChristmasPanel _christmas = default;
        [SerializeField] private UIConsoleView _console = default;
        [SerializeField] private Shark _shark = default;


        [Header("Environment")]
        [SerializeField] private Sun _sun = default;

        [Header("Other")]
        [SerializeField] private HookDrawer _hook = default;
        [SerializeField] private FishingDrawer _fishing = default;
        [SerializeField] private UIFishingBobber _fishingBobber = default;
        [SerializeField] private InteractableView _interactableView = default;
        [SerializeField] private InteractableSelecterInventory _inventorySelecter = default;

        [Header("Map")]
        [SerializeField] private LocationsView _locationsView = default;
        [SerializeField] private MapView _map = default;
        [SerializeField] private UIRewardView _rewardView = default;


        /// <summary>
        /// Each window call adds two bindings for its type, so a type passed to both helpers would
        /// get conflicting bindings.
        /// </summary>
        public override void InstallBindings()
        {
            BindControllWindow(_hudPanel);
            BindControllWindow(_hudControls);
            BindControllWindow(_hudDamage);
            BindControllWindow(_hudBelt);

            BindInterfaceWindow(_updatesAnounce);
            BindInterfaceWindow(_questPanel);
            BindInterfaceWindow(_hudMarker);
            BindInterfaceWindow(_map);

            BindInterfaceWindow(_craftingView);
            BindInterfaceWindow(_backpack);
            BindInterfaceWindow(_pause);
            BindInterfaceWindow(_thirstHungerAlert);
            BindInterfaceWindow(_hpAlertView);
            BindInterfaceWindow(_alertPopup);


            BindInterfaceWindow(_inventory);

            BindInterfaceWindow(_dragItem);
            BindInterfaceWindow(_chest);
            BindInterfaceWindow(_manufacture);
            BindInterfaceWindow(_collector);
            BindInterfaceWindow(_fabric);
            BindInterfaceWindow(_recipes);
            BindInterfaceWindow(_craftInfo);
            BindInterfaceWindow(_inventoryInfo);
            BindInterfaceWindow(_christmas);
            BindInterfaceWindow(_fishingBobber);
            BindInterfaceWindow(_healthBar);
            BindInterfaceWindow(_console);
            BindInterfaceWindow(_locationsView);
            BindInterfaceWindow(_rewardView);

            // FromComponentInNewPrefab instantiates the prefab on first resolve. AsSingle makes
            // every consumer share that one instance.
            Container.Bind<InteractableView>().FromComponentInNewPrefab(_interactableView).AsSingle();
            Container.Bind<InteractableSelecterInventory>().FromComponentInNewPrefab(_inventorySelecter).AsSingle();

            Container.Bind<HookDrawer>().FromComponentInNewPrefab(_hook).AsSingle();
            Container.Bind<FishingDrawer>().FromComponentInNewPrefab(_fishing).AsSingle();

            // BindInterfacesAndSelfTo also registers Shark under every interface it implements, so
            // Zenject-driven interfaces such as ITickable take effect.
            Container.BindInterfacesAndSelfTo<Shark>().FromComponentInNewPrefab(_shark).AsSingle();
            // NonLazy builds the Sun instance while the container starts, even when nothing
            // injects it.
            Container.BindInterfacesAndSelfTo<Sun>().FromComponentInNewPrefab(_sun).AsSingle().NonLazy();
        }

        /// <summary>
        /// The conditional binding hands the raw prefab only to UiControllerFactory&lt;T&gt;.
        /// Everyone else resolving T receives the one object that factory creates, because the
        /// second binding is AsSingle.
        /// </summary>
        private void BindControllWindow<T>(T prefab) where T : Object
        {
            // Only MonoBehaviour prefabs are deactivated. This changes the active flag on the
            // referenced prefab object; other Object types pass through untouched.
            if (prefab is MonoBehaviour mb) mb.gameObject.SetActive(false);

            Container.Bind<T>().FromMethod(x => prefab).WhenInjectedInto<UiControllerFactory<T>>();
            Container.Bind<T>().FromFactory<UiControllerFactory<T>>().AsSingle();
        }

        /// <summary>
        /// Same two-binding scheme as BindControllWindow, but the prefab is routed to
        /// UiInterfaceFactory&lt;T&gt;, so the only difference is which factory builds the window.
        /// </summary>
        private void BindInterfaceWindow<T>(T prefab) where T : Object
        {
            if (prefab is MonoBehaviour mb) mb.gameObject.SetActive(false);

            Container.Bind<T>().FromMethod(x => prefab).WhenInjectedInto<UiInterfaceFactory<T>>();
            Container.Bind<T>().FromFactory<UiInterfaceFactory<T>>().AsSingle();
        }
    }
}
