using System;
using Acme.Gui.Interfaces;

namespace Acme.Gui.Signals
{
    // Opens the window of TManager (made by WindowsController.Window<TManager>()).
    public class OpenSignal<TManager> where TManager : IWindowManager
    {
        private readonly Action _open;

        public OpenSignal(Action open)
        {
            _open = open;
        }

        public void Fire()
        {
            _open();
        }
    }

    // Opens the window of TManager with a value for its IOpen<TArg>.Open.
    public class OpenSignal<TManager, TArg> where TManager : IWindowManager, IOpen<TArg>
    {
        private readonly Action<TArg> _open;

        public OpenSignal(Action<TArg> open)
        {
            _open = open;
        }

        public void Fire(TArg value)
        {
            _open(value);
        }
    }
}
