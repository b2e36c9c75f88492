/*
 * Connects the HUD status bar to the show and hide status signals: Listen subscribes the view's
 * handlers and Unlisten removes those same handlers.
 */
using DG.Tweening;
using Survival.Signals;
using Survival.Views.Panels;
using UnityEngine;

namespace Survival.Windows.Panels
{
    public class StatusManager
    {
        private readonly UIHudStatusBar _view;
        private readonly StatusSignals _status;

        public StatusManager(UIHudStatusBar view, StatusSignals status)
        {
            _view = view;
            _status = status;
        }

        public void Listen()
        {
            _status.Show.Listen(_view.ShowStatus);
            _status.Hide.Listen(_view.HideStatus);

        }

        public void Unlisten()
        {
            _status.Show.Unlisten(_view.ShowStatus);
            _status.Hide.Unlisten(_view.HideStatus);

        }
    }
}
