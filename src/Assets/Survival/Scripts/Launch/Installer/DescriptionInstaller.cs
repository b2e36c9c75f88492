/*
 * Wires the description system into Zenject. DescriptionInstaller declares both signals and gives
 * DescriptionManager four managers through four bindings of the base type. It also creates
 * DescriptionManager as a single non-lazy instance, so its constructor subscribes at startup.
 * DescriptionPrefabInstaller, a ScriptableObject asset, instantiates the link object prefab once
 * and each description prefab for DescriptionManager's view list.
 */
using InteractableDescription;
using InteractableDescription.Managers;
using InteractableDescription.Signals;
using InteractableDescription.Views;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace InteractableDescription.Installer
{
    public class DescriptionInstaller : MonoInstaller<DescriptionInstaller>
    {
        public override void InstallBindings()
        {
            Container.DeclareSignal<DescriptionClick>();
            Container.DeclareSignal<DescriptionHide>();

            // Several bindings of the same type, each restricted to DescriptionManager, are
            // collected into its List<BaseDescriptionManager>.
            Container.Bind<Abstracts.BaseDescriptionManager>().FromMethod(GetBase<LinkDescriptionManager>).WhenInjectedInto<DescriptionManager>();
            Container.Bind<Abstracts.BaseDescriptionManager>().FromMethod(GetBase<QuestDescriptionManager>).WhenInjectedInto<DescriptionManager>();
            Container.Bind<Abstracts.BaseDescriptionManager>().FromMethod(GetBase<ObjectDescriptionManager>).WhenInjectedInto<DescriptionManager>();
            Container.Bind<Abstracts.BaseDescriptionManager>().FromMethod(GetBase<InventoryDescriptionManager>).WhenInjectedInto<DescriptionManager>();

            Container.BindInterfacesAndSelfTo<DescriptionManager>().AsSingle().NonLazy();
        }

        private static Abstracts.BaseDescriptionManager GetBase<T>(Zenject.InjectContext context) where T : Abstracts.BaseDescriptionManager
        {
            // Binds T in the resolving container and resolves it, so T's constructor receives its
            // own dependencies from the container.
            context.Container.Bind<T>().AsCached();
            return context.Container.Resolve<T>();
        }

    }

    [CreateAssetMenu(menuName = "Description/PrefabInstaller", fileName = "PrefabInstaller")]
    public class DescriptionPrefabInstaller : ScriptableObjectInstaller<DescriptionPrefabInstaller>
    {
        [SerializeField]
        private LinkObjectDescription _linkDescription;

        [SerializeField]
        private List<BaseDescription> _descriptions;

        public override void InstallBindings()
        {
            Container.Bind<LinkObjectDescription>().FromComponentInNewPrefab(_linkDescription).AsSingle();
            foreach (var item in _descriptions)
            {
                // Each prefab is instantiated separately, and their types must differ because
                // DescriptionManager keys views by type.
                Container.Bind<BaseDescription>().FromComponentInNewPrefab(item).WhenInjectedInto<DescriptionManager>();
            }
        }
    }
}
