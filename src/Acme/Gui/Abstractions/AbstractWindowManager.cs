using System;
using Acme.Gui.Interfaces;

namespace Acme.Gui.Abstractions
{
    // A window: its view shows then Listen runs; Hide unlistens then hides the view.
    public abstract class AbstractWindowManager : IWindowManager
    {
        private readonly IWindowPrefab _view;

        protected AbstractWindowManager(IWindowPrefab view)
        {
            _view = view;
        }

        public virtual void Show()
        {
            _view.Show(Listen);
        }

        public virtual void Hide(Action onComplete)
        {
            Unlisten();
            _view.Hide(onComplete);
        }

        public abstract void Listen();

        public virtual void Unlisten()
        {
            _view.Unlisten();
        }
    }
}
