/*
 * Screen-space fishing prompt that keeps a shrinking touch ring over the bobber and times it
 * against a button. Activate sizes the ring from the two sprites' heights; StartAnimate or
 * FirstFishingAnimate then tween its scale, while LateUpdate follows the bobber, tints the button
 * inside the catch window and reports that window to the catch callback every frame. A tap runs
 * OnClick, which reports a hit or miss and deactivates. Listen must run before Activate, because
 * both callbacks are invoked without null checks.
 */
using System;
using Acme.Gui.Abstractions;
using Acme.Helpers;
using DG.Tweening;
using Survival.Drawers;
using Survival.Views;
using Survival.Widgets;
using Survival.Widgets.UI.Button;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Survival.Controllers
{
    public class UIFishingBobber : AbstractPanel
    {
        [SerializeField] private GameObject _tutorialMessage;
        [SerializeField] private Image _buttonSprite;
        [SerializeField] private Image _uiSprite;
        [SerializeField] private Image _image;
        [SerializeField] private UISimpleButton _simpleButton;
        [SerializeField] private Color _defaultColor;
        [SerializeField] private Color _actionColor;
        [SerializeField] private AnimationCurve _curve;
        [SerializeField] private PulsingIcon _pulsing;

        [Inject] private Movement _movement;
        [Inject] private FishingDrawer _fishingDrawer;
        [Inject] private Signals.EventMessage _eventMessage;
        private int _seed;
        private bool _action;
        private Vector3 _defaultScale;
        private Vector3 _endScale;
        private Vector3 _scale;
        private float _angle;
        private Vector3 _playerForward;
        private Vector3 _bobberDirection;
        private float _deltaSize;
        private float _actionTime;
        private float _time;

        private Action<bool> _onClick;
        private Action<bool> _onCatch;
        private bool _isFishing;

        private Transform Touch => _uiSprite.transform;
        private bool _isPulse;
        private Camera _cam;

        private void Awake()
        {
            _cam = Camera.main;
        }

        public void Activate()
        {
            _defaultScale = new Vector3(1f,1f,1f);
            // Example: a ring sprite 200 high and a button 100 high give _deltaSize 2 and
            // _endScale (0.5, 0.5, 0.5), the scale at which the ring is as tall as the button.
            _deltaSize = _uiSprite.rectTransform.rect.height / _buttonSprite.rectTransform.rect.height;
            _endScale = (_defaultScale/_deltaSize);
            SetPosition(_fishingDrawer.transform.position);
            _isFishing = true;
            gameObject.SetActive(true);
            _buttonSprite.gameObject.SetActive(true);
            Touch.gameObject.SetActive(true);
        }

        public void Deactivate()
        {
            DefaultValues();
            gameObject.SetActive(false);
            _image.gameObject.SetActive(false);
            _buttonSprite.gameObject.SetActive(false);
            Touch.gameObject.SetActive(false);
        }

        public void Listen(Action<bool> onClick, Action<bool> onCatch)
        {
            _onClick = onClick;
            _onCatch = onCatch;
            _simpleButton.Listen(OnClick);
        }

        public void OnClick()
        {
            // A hit means the ring's scale magnitude is no larger than _endScale's, i.e. it has
            // shrunk to the button's size or smaller.
            if (_endScale.magnitude >= Touch.localScale.magnitude)
            {
                _onClick.Invoke(true);
                Deactivate();
            }
            else
            {
                _onClick.Invoke(false);
                Deactivate();
            }

            // Runs after Deactivate on both branches, so the catch window is always reported
            // closed after a tap.
            _onCatch.Invoke(false);
        }

        public override void Unlisten()
        {
            _simpleButton.Unlisten();
        }

        public void StartAnimate()
        {
            // Killing tweens on Touch also cancels a pending delayed restart below, because those
            // calls use SetTarget(Touch); DefaultValues relies on the same link to stop the loop.
            _uiSprite.DOKill();
            Touch.DOKill();
            CalculateAction();
            _action = true;
            _bobberDirection = (_fishingDrawer.transform.position - _movement.transform.position).normalized;
            // Tweens to the random target over the random _time, then schedules the next
            // StartAnimate after 2.5 s or 0.5 s, so pulses repeat until Touch's tweens are killed.
            Touch.DOScale(_scale, _time).OnComplete(()=>
            {
                if (_scale.magnitude >= Touch.localScale.magnitude)
                {
                    DOVirtual.DelayedCall(2.5f, () =>
                    {
                        StartAnimate();
                    }).SetTarget(Touch);
                }
                else
                {
                     DOVirtual.DelayedCall(0.5f, () =>
                     {
                         StartAnimate();
                     }).SetTarget(Touch);
                }
            });
        }

        public void FirstFishingAnimate()
        {
            _uiSprite.DOKill();
            Touch.DOKill();
            // Starts the ring at twice the catch size and shrinks it to exactly _endScale over 3
            // s, e.g. 1.0 down to 0.5, then turns on the pulsing icon.
            Touch.transform.localScale = _endScale *2f;
            _action = true;
            _bobberDirection = (_fishingDrawer.transform.position - _movement.transform.position).normalized;
            Touch.DOScale(_endScale, 3f).OnComplete(() =>
            {
                _isPulse = true;
            });
        }

        private void DefaultValues()
        {
            _isPulse = false;
            _pulsing.Reset();
            _isFishing = false;
            _buttonSprite.color = _defaultColor;
            Touch.localScale = _defaultScale;
            Touch.DOKill();
            _action = false;
        }

        private void CalculateAction()
        {
            // Wraps before the post-increment so _seed++ never overflows.
            if (_seed == int.MaxValue)
            {
                _seed = 0;
            }
            UnityEngine.Random.InitState(_seed++);
            _time = UnityEngine.Random.Range(_curve.keys[0].time, _curve.keys[_curve.keys.Length-1].time);
            // _time lies between the curve's first and last keys and also serves as tween
            // duration; with _deltaSize 2, a curve value of 1 gives 0.5, the catch size, and
            // values above 1 give a smaller ring inside the window.
            _scale = _defaultScale / (_deltaSize * _curve.Evaluate(_time));
        }

        public void SetPosition(Vector3 worldPoint)
        {
            Vector3 screenPoint= _cam.WorldToScreenPoint(worldPoint);
            transform.position = screenPoint;
            Touch.position = screenPoint;
        }

        private void LateUpdate()
        {
            if (_isFishing)
            {
                _playerForward = _movement.transform.forward;
                // Both directions are flattened onto the ground plane, so only horizontal facing
                // counts; _bobberDirection is captured when an animation starts.
                _bobberDirection.y = 0f;
                _playerForward.y = 0f;
                _angle = Vector3.Angle(_bobberDirection,_playerForward);
                
                // The panel follows the bobber only while it lies within 90° of the player's
                // facing, and otherwise keeps its last screen position.
                if (_angle < 90f)
                {
                    SetPosition(_fishingDrawer.transform.position);
                }

                if (_endScale.magnitude >= Touch.localScale.magnitude)
                {
                    // The colour check makes the event message and image toggle fire only on
                    // entering the window, not every frame.
                    if (_buttonSprite.color != _actionColor)
                    {
                        _buttonSprite.color = _actionColor;
                        _eventMessage.Fire("FishingSucces", Windows.EventMessageType.Timer);
                        _image.gameObject.SetActive(true);
                    }

                    _onCatch.Invoke(true);
                }

                else
                {
                    if (_buttonSprite.color != _defaultColor)
                    {
                        _buttonSprite.color = _defaultColor;
                        _image.gameObject.SetActive(false);
                    }

                    _onCatch.Invoke(false);
                }
            }

            if (_isPulse)
            {
                _pulsing.Pulse(0.5f);
                _pulsing.UnPulse(0.5f);
            }
        }

        private void OnDestroy()
        {
            _pulsing.Kill();
        }
    }
}
