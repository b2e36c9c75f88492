/*
 * Keeps one UIMarkerPanel per Marker, keyed by Uid, and on every second LateUpdate call shows,
 * hides and positions each panel from the camera's distance to the marker and which way the camera
 * faces. Markers in front of the camera go at their projected screen point. Markers behind it that
 * are flagged always-visible are mirrored through the screen centre and clamped inside the screen
 * edges. Each add or remove schedules a single end-of-frame UpdateInterfaceTree signal, or defers
 * it until the view is next enabled if the view is inactive.
 */
using System.Collections;
using System.Collections.Generic;
using InteractableInterface.Signals;
using InteractableInterface.StandartView;
using Markers.Models;
using Other.UISupport;
using Survival.Views;
using Survival.Views.Panels;
using Survival.Widgets.UI.Button;
using UnityEngine;
using Zenject;

namespace Markers
{
    public class UIHudMarkerView : Acme.Gui.Abstractions.AbstractPanel
    {
        [SerializeField] private UIMarkerPanel _marker;
        [Inject] private Movement _movement;
        [Inject] private UiPointer _uiPointer;
        [Inject] private UpdateInterfaceTree _updateInterfaceTree;
        private List<Marker> _markers = new List<Marker>();
        private Dictionary<string, UIMarkerPanel> _objects = new Dictionary<string, UIMarkerPanel>();
        
        private Transform _player;
        
        private Vector3 _lookDirection;
        private Vector3 _uiDirection;
        private Vector3 _screenPosition;
        /// <summary>
        /// With UiPosition at the screen centre (w/2, h/2), Start sets this to (w - half, h - half)
        /// and _screenMin to (half, half), where half is half the panel height, so a clamped icon
        /// stays fully on screen.
        /// </summary>
        private Vector3 _screenMax;
        private Vector3 _screenMin;

        private float _vectorLenght;

        /// <summary>
        /// Squared distance from the screen centre to the _screenMax corner; for a 1920x1080 screen
        /// and a 40-pixel icon this is 940² + 520² = 1154000.
        /// </summary>
        private float _circleRad;
        private float _dot;
        
        /// <summary>
        /// Flipped on every LateUpdate call, so marker layout runs on every second call.
        /// </summary>
        private bool _update;
        private Camera _cam;

        private Coroutine _routineWaitUpdate;
        /// <summary>
        /// Set when a tree update was requested while the view was inactive, or when its coroutine
        /// was cut off by disabling; Start or OnEnable then schedules the update.
        /// </summary>
        private bool _updateTree;

        private void Start()
        {
            _cam = Camera.main;
            _player = _cam.transform;
            float half = _marker.Size / 2;
            _screenMax = _uiPointer.UiPosition + new Vector3(_uiPointer.UiPosition.x - half, _uiPointer.UiPosition.y - half, 0);
            _screenMin = _uiPointer.UiPosition - new Vector3(_uiPointer.UiPosition.x - half, _uiPointer.UiPosition.y - half, 0);
            _circleRad = (_screenMax - _uiPointer.UiPosition).sqrMagnitude;
            if (_updateTree)
            {
                UpdateTree();
                _updateTree = false;
            }
        }

        private void OnEnable()
        {
            if (_updateTree)
            {
                UpdateTree();
                _updateTree = false;
            }
        }

        private void OnDisable()
        {
            // Unity stops a component's coroutines when its object is disabled, so the handle is
            // dropped here and the update is queued again for the next enable.
            if (_routineWaitUpdate != null)
            {
                _routineWaitUpdate = null;
                _updateTree = true;
            }
        }

        /// <summary>
        /// Instantiates a panel under this view, tags its interactable component with the marker,
        /// applies the icon and colour, and wires OnClick as the button action when one is given.
        /// </summary>
        public void OnCreate(Marker marker)
        {
            var obj = Instantiate(_marker, transform, false);
            InteractableComponentMarker component = obj.transform.GetComponent<InteractableComponentMarker>();
            component.SetComponentUid(marker);
            obj.SetIcon(marker.Icon);
            obj.SetColor(marker.IconColor);
            if (marker.OnClick != null)
            {
                obj.GetComponent<UISimpleButton>().Listen(marker.OnClick);
            }
            // Uids must be unique: a repeated Uid makes this Dictionary Add throw.
            _objects.Add(marker.Uid, obj);
            _markers.Add(marker);
            if (gameObject.activeInHierarchy)
            {
                UpdateTree();
            }
            else
            {
                _updateTree = true;
            }
        }

        /// <summary>
        /// Starts the end-of-frame coroutine only if none is pending, so several adds or removes in
        /// one frame fire the signal once.
        /// </summary>
        private void UpdateTree()
        {
            if (_routineWaitUpdate == null)
            {
                _routineWaitUpdate = StartCoroutine(UpdateInteractableTree());
            }
        }

        /// <summary>
        /// The marker must have been created first, because the _objects indexer throws on an
        /// unknown Uid.
        /// </summary>
        public void OnRemove(Marker marker)
        {
            _markers.Remove(marker);
            _objects[marker.Uid].Destroy();
            _objects.Remove(marker.Uid);
            if (!gameObject.activeInHierarchy)
            {
                _updateTree = true;
            }
            else if (_routineWaitUpdate == null)
            {
                _routineWaitUpdate = StartCoroutine(UpdateInteractableTree());
            }
        }

        private IEnumerator UpdateInteractableTree()
        {
            // Fires the signal once for each batch of changes after the frame ends, then clears
            // the handle so the next change can schedule another.
            yield return new WaitForEndOfFrame();
            _updateInterfaceTree.Fire();
            _routineWaitUpdate = null;
        }
        /// <summary>
        /// With Less false a marker shows only at DrawDistance or beyond, and with Less true only
        /// at DrawDistance or nearer; for example, DrawDistance 10 and distance 4 hides a
        /// Less-false marker but draws a Less-true one.
        /// </summary>
        public void LateUpdate()
        {
            _update = !_update;
            if(!_update)return;
            foreach (var marker in _markers)
            {
                var distance = Vector3.Distance(_player.position, marker.Position);
                if (!marker.Less)
                {
                    if (distance < marker.DrawDistance)
                    {
                        DisableMarker(marker.Uid);
                    }
                    else
                    {
                        DrawMarker(marker);
                    }
                }
                else
                {
                    if (distance > marker.DrawDistance)
                    {
                        DisableMarker(marker.Uid);
                    }
                    else
                    {
                        DrawMarker(marker);
                    }
                }
            }
        }

        private void DisableMarker(string uid)
        {
            var obj = _objects[uid];
            if (obj.gameObject.activeSelf)
            {
                obj.Deactivate();
            }
        }

        /// <summary>
        /// Projects the marker, then takes the dot product of the camera's forward vector and the
        /// normalised direction to the marker. A positive value means the marker is in front, so
        /// the icon goes at the projected point. A negative value with IsAlwaysVisible mirrors the
        /// icon. Any other case, including a marker exactly perpendicular to the view, hides the
        /// panel.
        /// </summary>
        private void DrawMarker(Marker marker)
        {
            var obj = _objects[marker.Uid];
            if (!obj.gameObject.activeSelf)
            {
                obj.Activate();
            }
            _screenPosition = _uiPointer.WorldToScreenPoint(marker.Position);
            _lookDirection = (marker.Position - _player.transform.position);
            _dot = Vector3.Dot(_player.forward, _lookDirection.normalized);
            if (_dot > 0)
            {
                _objects[marker.Uid].Activate();
                _objects[marker.Uid].SetPosition(_screenPosition);
            }
            else if (_dot < 0 && marker.IsAlwaysVisible)
            {
                // Offset from the screen centre with depth dropped; subtracting it from the centre
                // below puts the icon on the mirrored side of the screen.
                _uiDirection = (_screenPosition - _uiPointer.UiPosition);
                _uiDirection.z = 0;
                // If the offset already reaches past the corner circle, the scale is 1; otherwise
                // the offset is stretched out to that circle. For example, a circle of 1154000 and
                // a squared offset of 288500 give sqrt(4) = 2, which doubles the offset.
                _vectorLenght = _uiDirection.sqrMagnitude > _circleRad ? 1 : Mathf.Sqrt(_circleRad / _uiDirection.sqrMagnitude);
                _screenPosition = _uiPointer.UiPosition - _uiDirection * (_vectorLenght);
                // Keeps the mirrored icon within half an icon of each screen edge on both axes,
                // and forces z to 0.
                _screenPosition = UiPointer.ClampVector(_screenPosition, _screenMin, _screenMax);
                _objects[marker.Uid].Activate();
                _objects[marker.Uid].SetPosition(_screenPosition);
            }
            else
            {
                _objects[marker.Uid].Deactivate();
            }
        }
    }
}
