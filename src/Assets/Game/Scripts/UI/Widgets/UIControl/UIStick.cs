/*
 * On-screen joystick. Pointer down starts a drag. Each drag moves the knob within a circle of
 * _radius around the touch area and stores the offset scaled into the unit circle. While dragging,
 * Update sends that offset to the registered X and Y callbacks every frame. Pointer up or StopMove
 * recentres the knob and sends a single zero. Listen replaces any earlier callbacks.
 */
using System;
using Acme.Helpers;
using Acme.Interfaces;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Acme.Joys
{
	public class UIStick : MonoBehaviour, IJoypad, IDragHandler, IPointerDownHandler, IPointerUpHandler
	{
		[SerializeField] private CanvasGroup _touchObject;
		[SerializeField] private float _radius = 80;
		[SerializeField] private Transform _stick;
		[SerializeField] private GameObject _tutorElements;
		
		
		private RectTransform _touchTransform;
		private Action<float> _axisX;
		private Action<float> _axisY;
		private Vector3 _min;
		private Vector3 _max;
		private Vector3 _offset;
		private PointerEventData _eventData;
		private Vector2 _touchPosition;
		private bool _drag;
		private Vector2 _move;
		
		public event Action OnTouch;
		
		
		private void Awake()
		{
			_touchTransform = (RectTransform)_touchObject.transform;
			_min.Set(-_radius, -_radius, 0);
			_max.Set(_radius, _radius, 0);
			_stick.localPosition = Vector3.zero;
		}

		
		public void Listen(Action<float> X, Action<float> Y)
		{
			_axisX = X;
			_axisY = Y;
		}

		
		public void Unlisten()
		{
			_axisX = null;
			_axisY = null;
		}

		
		private void Update()
		{
			if (_drag)
			{
				Notify(_move.x, _move.y);
			}
		}
		
		
		private void Notify(float x, float y)
		{
			if (_axisX != null)
			{
				_axisX(x);
			}
			
			if (_axisY != null)
			{
				_axisY(y);
			}
		}


		public void OnPointerDown(PointerEventData eventData)
		{
			// The tutorial elements are hidden and the touch area dimmed only when something
			// subscribes to OnTouch.
			if (OnTouch != null)
			{
				OnTouch();
				GameObjectHelpers.Deactivate(_tutorElements);
				_touchObject.alpha = 0.5f;
			}
			_stick.localPosition = Vector3.zero;
			_drag = true;
		}

		
		public void OnDrag(PointerEventData eventData)
		{
			// The pointer is converted into the touch area's local space, so the offset is
			// measured from its pivot.
			var point = _touchTransform.InverseTransformPoint(eventData.position);
			// Inside the radius the knob follows the pointer; with radius 80, a point at (40,0)
			// gives a move of (0.5,0).
			if (point.magnitude < _radius)
			{
				_stick.localPosition = point;
				_move = point / _radius;
			}
			else
			{
				// Outside the radius the point is clamped onto the circle: (160,0) puts the knob
				// at (80,0) and gives a move of (1,0), so the magnitude never exceeds 1.
				var normal = point / point.magnitude * _radius;
				_stick.localPosition = normal;
				_move = normal / _radius;
			}
		}

		
		public void OnPointerUp(PointerEventData eventData)
		{
			StopMove();
		}

		public void StopMove()
		{
			_drag = false;
			_move = Vector2.zero;
			_stick.localPosition = Vector3.zero;
			// Update stops sending once _drag is false, so this final zero is what tells listeners
			// to stop.
			Notify(0, 0);
		}
	}
}
