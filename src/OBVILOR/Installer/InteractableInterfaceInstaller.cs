/*
 * Declares the three interface signals and binds InteractableManager as one instance, exposed by
 * its own type and interfaces and created eagerly by NonLazy rather than on first request.
 */
using InteractableInterface.Signals;
using Zenject;

namespace InteractableInterface.Installer
{
    public class InteractableInterfaceInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.DeclareSignal<UpdateInterfaceTree>();
            Container.DeclareSignal<RegisterInteractable>();
            Container.DeclareSignal<UnregisterInteractable>();
            Container.BindInterfacesAndSelfTo<InteractableInterface.InteractableManager>().AsSingle().NonLazy();
        }
    }
}
