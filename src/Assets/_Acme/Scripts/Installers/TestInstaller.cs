/*
 * A Zenject installer whose InstallBindings adds no bindings to the container.
 */
namespace Installers {
    using Zenject;

    public class TestInstaller : MonoInstaller
    {
        public override void InstallBindings() {
       
        }
    }
}
