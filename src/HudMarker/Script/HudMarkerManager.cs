/*
 * Wraps the marker view as a HUD panel: the constructor wires the marker create and remove signals
 * to the view, Attach parents the view, and each late step forwards to the view's per-frame marker
 * layout.
 */
using Markers.Models;
using Markers.Signals;
using Survival;
using Survival.Views.Panels;
using UnityEngine;
using Zenject;

namespace Markers
{
    public class HudMarkerManager : IHud, Spreadsheets.Stepables.ILateStepable, Acme.Gui.Interfaces.IPanel
    {
        private readonly UIHudMarkerView _view;

        private readonly ListenMarker _listen;
        private readonly UnlistenMarker _unlisten;
        private readonly UiPointer _uiPointer;
        private readonly DiContainer _container;

        private Vector2 _firstVector2;
        private Vector2 _secondVector2;
        private float _angle;
        private Transform _parent;

        
        public HudMarkerManager(UIHudMarkerView view, ListenMarker listen, UnlistenMarker unlisten)
        {
            _view = view;
            _listen = listen;
            _unlisten = unlisten;
            // From construction on, every fired ListenMarker creates a marker panel in the view
            // and every UnlistenMarker removes one.
            _listen.Listen(_view.OnCreate);
            _unlisten.Listen(_view.OnRemove);
        }

        public string Uid => "Markers";


        public void Attach(Transform parent)
        {
            _view.Attach(parent);
        }

        public void Detach()
        {
        }

        public void Listen()
        {
        }

        public void Unlisten()
        {
        }

        /// <summary>
        /// Reported as paused whenever the view's GameObject or any of its parents is inactive.
        /// </summary>
        public bool IsPaused => !_view.gameObject.activeInHierarchy;

        public void LateStep()
        {
            _view.LateUpdate();
        }
    }
}
