/*
 * A window as NavigationStack drives it: shown, hidden, listened, unlistened.
 */
using System;

namespace Acme.Gui.Interfaces
{
    public interface IWindowManager
    {
        void Show();
        void Hide(Action onComplete);
        void Listen();
        void Unlisten();
    }
}
