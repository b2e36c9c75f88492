using System;

namespace Acme.Gui.Interfaces
{
    // A window's view: shows itself then calls listen, hides itself then calls onComplete.
    public interface IWindowPrefab
    {
        void Show(Action listen);
        void Hide(Action onComplete);
        void Unlisten();
    }
}
