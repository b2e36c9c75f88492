/*
 * Opens a station when the player taps it in the world. A click counts only when the pointer
 * barely moved. A ray from the main camera is then cast up to 3 units against the Station layer,
 * and the hit object's UIStationComponent is sent through the OpenStation signal.
 */
using Survival.Components;
using Survival.Signals;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace Survival.Widgets.UI.Controll
{
    public class UIGameWorldRaycast : MonoBehaviour, IPointerClickHandler
    {
        [Inject] private OpenStation _openStation;

        private Camera _cam;
        private int _layerMask;

        private void Awake()
        {
            _cam = Camera.main;
            _layerMask = LayerMask.GetMask("Station");
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // A squared movement below 0.5 means less than about 0.71 pixels between press and
            // release, so drags are not treated as taps.
            if ((eventData.pressPosition - eventData.position).sqrMagnitude < 0.5f)
            {
                var ray = _cam.ScreenPointToRay(eventData.position);
                if (Physics.Raycast(ray, out var hit, 3.0f, _layerMask, QueryTriggerInteraction.Ignore))
                {
                    // The component is looked up on the hit transform and fired whether or not it
                    // was found.
                    var station = hit.transform.GetComponent<UIStationComponent>();
                    _openStation.Fire(station);
                }
            }
        }
    }
}
