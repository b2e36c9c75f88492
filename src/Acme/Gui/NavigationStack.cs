using System;
using System.Collections.Generic;
using Acme.Gui.Interfaces;
using Acme.Gui.Signals;

namespace Acme.Gui
{
    // The open windows of a scene: opening hides the top one (a pop-up only unlistens it), calls IOpen.Open and shows
    // the new one; opening the top one again re-opens it in place; OnBack hides the top one and brings back the one beneath.
    public class NavigationStack : IDisposable
    {
        private readonly List<IWindowManager> _windows = new List<IWindowManager>();
        private readonly OnBack _onBack;

        public NavigationStack(OnBack onBack)
        {
            _onBack = onBack;
            _onBack.Listen(Back);
        }

        public void Open(IWindowManager window, Action open)
        {
            var top = Top;
            if (top == window)
            {
                window.Unlisten();
                open?.Invoke();
                window.Listen();
                return;
            }

            _windows.Remove(window);
            if (top != null)
            {
                if (window is IPopUp)
                    top.Unlisten();
                else
                    top.Hide(() => { });
            }

            open?.Invoke();
            _windows.Add(window);
            window.Show();
        }

        private void Back()
        {
            if (_windows.Count < 2)
                return;

            var top = Top;
            _windows.RemoveAt(_windows.Count - 1);
            var beneath = Top;
            top.Hide(() =>
            {
                if (top is IPopUp)
                    beneath.Listen();
                else
                    beneath.Show();
            });
        }

        private IWindowManager Top => _windows.Count > 0 ? _windows[_windows.Count - 1] : null;

        public void Dispose()
        {
            _onBack.Unlisten(Back);
        }
    }
}
