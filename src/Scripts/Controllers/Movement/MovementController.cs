/*
 * Drives first-person movement, footstep sounds and look rotation from joystick input once per
 * step, and signals when the player starts or stops swimming. Step runs Move, Footstep and Look in
 * that order, then compares the view's swim state with the cached one to fire belt-bar, swimming
 * and event-message signals. While the player swims it also adds up distance for statistics.
 * Movement is frozen while any screen state other than None is open. Velocity persists between
 * steps, so gravity builds up in its Y component.
 */
using Acme.Joys;
using Spreadsheets.Stepables;
using System;
using Survival.Signals;
using Survival.Views;
using Survival.Windows;
using UnityEngine;
using Statistics.Signals;

namespace Survival.Controllers
{
    public class MovementController : IStepable
    {
        private readonly HideBeltBar _onHideBeltBar;
        private readonly Swimming _onSwimming;
        private readonly ScreenStateChange _screenState;
        private readonly StatisticsAdd _statisticsAdd;

        private readonly JoysPlayer _player;
        private readonly Settings _settings;
        private readonly Movement _view;
        private readonly EventMessage _eventMessage;

        /// <summary>
        /// X and Z are rewritten from input each step; Y carries gravity, the swimming jump and
        /// ladder climbing.
        /// </summary>
        private Vector3 _velocity;
        /// <summary>
        /// Realtime at which the next footstep may play; Footstep sets it ahead by one clip
        /// interval.
        /// </summary>
        private float _last;
        private bool _swimming;
        private bool _jump;
        private bool _isPause;
        private float _swimDistance;
        private Vector3 _oldPosition;
        private ScreenState _opened;

        [Serializable]
        public class Settings
        {
			public LayerMask Layer;
            [SerializeField] private AudioClip[] _water;
            [SerializeField] private AudioClip[] _raft;

            [Header("Moving")]
			public float AntiBumpFactor = 0.75f;
			public float Walk = 2f;
            public float Swiming = 1f;
            public float Jump = 7f;
            public float Gravity = 20f;
            public float Radius = 0.5f;

            [Header("Footsteps")]
            public float Footstep = 0.6f;
            public float Splash = 0.6f;

            [Header("Looking")]
            public float Yaw = 6f;
            public float Pitch = 3f;
            public float YawClamp = 360f;
            public float PitchClamp = 90f;

            /// <summary>
            /// Random.Range with int bounds excludes the maximum, so every index can come back; the
            /// array must not be empty.
            /// </summary>
            public AudioClip GetGround() => _raft[UnityEngine.Random.Range(0, _raft.Length)];
            public AudioClip GetSwimming() => _water[UnityEngine.Random.Range(0, _water.Length)];
        }

        public MovementController(
            Movement view,
            Settings settings,
			JoysPlayer player,
            HideBeltBar onHideBeltBar,
            Swimming onSwimming,
            ScreenStateChange screenState,
            StatisticsAdd statisticsAdd,
            EventMessage eventMessage)
        {
            _onHideBeltBar = onHideBeltBar;
            _onSwimming = onSwimming;
            _screenState = screenState;
            _statisticsAdd = statisticsAdd;

            _view = view;
			_settings = settings;
			_player = player;
            _eventMessage = eventMessage;

			_screenState.Listen(OnScreenStateChange);
        }

        private void OnScreenStateChange(ScreenState state)
        {
            _opened = state;

            // Opening a screen stops the player at once, because Move skips itself while a screen
            // is open and would never clear the old velocity.
            if (_opened != ScreenState.None)
            {
                _velocity = Vector3.zero;
                _view.Move(ref _velocity);
            }
        }

        public bool IsPaused => false;

        public void Step()
        {
            Move();
            Footstep();
            Look();

			var swimming = _view.IsSwimming();
			if (_swimming != swimming)
			{
				_swimming = swimming;
                _onHideBeltBar.Fire(swimming);
                _onSwimming.Fire(swimming);
                // The distance origin resets on every swim transition, so travel before entering
                // the water is not counted.
                _oldPosition = _view.transform.position;

                EventMessageType type = swimming ? EventMessageType.Bad : EventMessageType.Good;
                _eventMessage.Fire(string.Format("Swimming", type), type);
            }

            if (_swimming)
            {
                var currPosition = _view.transform.position;
                if (_view.transform.position != _oldPosition)
                {
                    _swimDistance += Vector3.Distance(currPosition, _oldPosition);
                    _oldPosition = currPosition;
                }

                // Distance is reported in chunks of at least one unit. For example, steps of 0.4,
                // 0.4 and 0.4 reach 1.2, which is fired as 1.2 and then reset to zero.
                if (_swimDistance >= 1f)
                {
                    _statisticsAdd.Fire("player.swimDistance", _swimDistance);
                    _swimDistance = 0f;
                }
            }
        }

        private void Move()
        {
            if (_opened == ScreenState.None)
            {
                // Swim speed applies only off the ladder; on a ladder the walk speed is used even
                // in water.
                var speed = _swimming && !_view.UseLadder ? _settings.Swiming : _settings.Walk;

				if (!_view.UseLadder)
				{
					_velocity.x = _player.Sideways.Value * speed;
					_velocity.z = _player.Straight.Value * speed;

                    if (_view.Grounded)
                    {
                        _velocity.y = -_settings.AntiBumpFactor;

                        // Swimming auto-jump: while moving on the ground in water, a collider on
                        // the settings layer within Radius triggers a jump if the horizontal
                        // direction to it is within 30° of the movement direction, between 60° and
                        // 120°, or beyond 150°. A collider at 45° does not.
                        if (_swimming && _velocity.sqrMagnitude > 0)
                        {
                            var colliders = Physics.OverlapSphere(_view.Position, _settings.Radius, _settings.Layer);
                            if (colliders != null && colliders.Length > 0)
                            {
                                foreach (var i in colliders)
                                {
                                    Vector2 a = new Vector2(_view.Position.x, _view.Position.z);
                                    Vector2 b = new Vector2(i.transform.position.x, i.transform.position.z);
                                    Vector2 to = b - a;

                                    Vector2 from = new Vector2(_velocity.x, _velocity.z);

                                    var angle = Vector2.Angle(to, from);
                                    // The outer test includes the negative Y set above, so it
                                    // passes even with no horizontal input. This test rejects a
                                    // zero from vector, for which Vector2.Angle returns 0 and
                                    // would count as straight ahead.
                                    if (from.sqrMagnitude > 0f)
                                    {
                                        if (angle <= 30 || (angle >= 60 && angle <= 120) || angle >= 150)
                                        {
                                            _velocity.y = _settings.Jump;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Gravity is subtracted after the grounded reset, so a grounded player moves
                    // down by AntiBumpFactor plus one step of gravity: 0.75 + 20 × 0.02 = 1.15 at
                    // a 0.02 s frame.
                    _velocity.y -= _settings.Gravity * Time.deltaTime;
				}
				else
				{
					// Near the ladder bottom (under 0.4 units above ground) with backward input,
					// the player steps back off along Z. Otherwise forward and back input becomes
					// vertical climb speed with no Z movement.
					if (_view.UseLadder && _view.GroundDistance < 0.4 && _player.Straight.Value < 0)
					{
						_velocity.z = _player.Straight.Value * speed;
                        _velocity.y = 0f;
					}
					else
					{
						_velocity.y = _player.Straight.Value * speed;
                        _velocity.z = 0f;
					}

					_velocity.x = _player.Sideways.Value * speed;
				}

				_view.Move(ref _velocity);
			}
        }

        private void Footstep()
        {
            // _last lies in the future after a sound. For example, a step at 10.0 s with Footstep
            // 0.6 blocks the next one until 10.6 s.
            if (_view.Grounded && Time.realtimeSinceStartup - _last > 0f)
            {
                // The view's own velocity is checked, not _velocity, whose Y is never zero while
                // grounded.
                if (_view.Velocity.sqrMagnitude > 0f)
                {
                    var clip = _swimming ? _settings.GetSwimming() : _settings.GetGround();
                    _last = Time.realtimeSinceStartup + (_swimming ? _settings.Splash : _settings.Footstep);
                    _view.Play(clip);
                }
            }
        }

        private void Look()
        {
            // Each axis is scaled by its setting and the player's sensitivity, and is passed with
            // its clamp limit.
            _view.Yaw(_player.Yaw.Value * _settings.Yaw * _player.Sensitivity, _settings.YawClamp);
            _view.Pitch(_player.Pitch.Value * _settings.Pitch * _player.Sensitivity, _settings.PitchClamp);
        }
    }
}
