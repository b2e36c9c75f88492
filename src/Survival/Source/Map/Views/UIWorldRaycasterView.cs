/*
 * Turns taps on the map into marker clicks or location look-ats. A click first raycasts the UI at
 * the pointer and goes to the first Marker-layer hit that has an IWorldButton. If no hit takes it,
 * Misclick fires and a physics ray is cast into the world, firing LookAt with the uid of any
 * LocationView it hits.
 */
using System.Collections.Generic;
using Acme.Gui.Abstractions;
using Survival.Widgets.UI.Button.Interfaces;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace Survival.Map
{
    public class UIWorldRaycasterView : AbstractPanel, IPointerClickHandler
    {
        [Inject] private MapSignals.LookAt _lookAt;
        [Inject] private MapSignals.Misclick _misclick;
        
        private Camera _cam;
        private int _layerMarker;
        private int _maskMarker;

        void Start()
        {
            // The layer index is compared with gameObject.layer, while the bit mask filters
            // Physics.Raycast, and the two are not interchangeable.
            _layerMarker = LayerMask.NameToLayer("Marker");
            _maskMarker = LayerMask.GetMask("Marker");
            _cam = Camera.main;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            var distance = Vector2.Distance(eventData.pressPosition, eventData.position);
            // A press and release more than 10 pixels apart count as a drag and are ignored.
            if (distance > 10) return;
            
            var results = new List<RaycastResult>();
            
            EventSystem.current.RaycastAll(eventData, results);

            results.RemoveAll(f => f.gameObject.layer != _layerMarker);

            foreach (var data in results)
            {
                if (ClickButton(data.gameObject))
                {
                    return;
                }
            }
            
            _misclick.Fire();
            
            // Casts from the press position, which lies within 10 pixels of the release.
            RaycastWorldSpace(eventData.pressPosition);
        }

        private bool ClickButton(GameObject obj)
        {
            var button = obj.GetComponent<IWorldButton>();

            if (button != null)
            {
                button.OnClick();
                return true;
            }

            return false;
        }

        private void RaycastWorldSpace(Vector2 position)
        {
            var ray = _cam.ScreenPointToRay(position);

            // Only colliders on the Marker layer within 1000 units are hit.
            if (Physics.Raycast(ray, out var hit, 1000, _maskMarker))
            {
                // Only the hit object itself is checked for a LocationView, not its parents.
                var location = hit.transform.GetComponent<LocationView>();

                if (location != null)
                {
                    _lookAt.Fire(location.Uid);
                }
            }
        }
    }
}
