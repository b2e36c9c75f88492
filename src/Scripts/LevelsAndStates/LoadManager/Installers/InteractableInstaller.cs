/*
 * Declares the tutorial step signals and binds the three tutorial managers as singletons; the
 * non-lazy tutorial manager is built with the container, creating the other two as its
 * dependencies.
 */
namespace InteractableTutorial.Installer
{
    using InteractableTutorial.Signals;
    using Zenject;

    public class InteractableTutorialInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.DeclareSignal<RegisterTutorialStep>();
            Container.DeclareSignal<UnregisterTutorialStep>();

            Container.BindInterfacesAndSelfTo<InteractableTutorialStepManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<InteractableTutorialAnalyticManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<InteractableTutorialManager>().AsSingle().NonLazy();
        }
    }
}
