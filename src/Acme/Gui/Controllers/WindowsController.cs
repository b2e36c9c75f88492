/*
 * Builds open signals for window managers. Firing one resolves the manager from the Zenject
 * container and hands it to NavigationStack.Open.
 */
using Acme.Gui.Interfaces;
using Acme.Gui.Signals;
using Zenject;

namespace Acme.Gui.Controllers
{
    // Gives the signal that opens a manager's window; the manager (and its view) is made on the first open.
    public class WindowsController
    {
        private readonly DiContainer _container;
        private readonly NavigationStack _stack;

        public WindowsController(DiContainer container, NavigationStack stack)
        {
            _container = container;
            _stack = stack;
        }

        public OpenSignal<TManager> Window<TManager>() where TManager : IWindowManager
        {
            // Resolve runs each time the signal fires. The open action is null, so the stack only
            // moves the window to the top and shows it.
            return new OpenSignal<TManager>(() => _stack.Open(_container.Resolve<TManager>(), null));
        }

        public OpenSignal<TManager, TArg> Window<TManager, TArg>() where TManager : IWindowManager, IOpen<TArg>
        {
            return new OpenSignal<TManager, TArg>(value =>
            {
                var window = _container.Resolve<TManager>();
                // The value is applied inside the stack's open callback. That runs after the
                // previous top is hidden or unlistened and before Show, or between Unlisten and
                // Listen when this window is already on top.
                _stack.Open(window, () => window.Open(value));
            });
        }
    }
}
