/*
 * Zenject signals: one without payload asks for a tree rebuild; register and unregister each carry
 * a window path and a component uid.
 */
using LoadLevelManager.Signals;

namespace InteractableInterface.Signals
{
    public class UpdateInterfaceTree : Zenject.Signal<UpdateInterfaceTree> { }
    public class UnregisterInteractable : Zenject.Signal<string, string, UnregisterInteractable> { }
    public class RegisterInteractable : Zenject.Signal<string, string, RegisterInteractable> { }
}
