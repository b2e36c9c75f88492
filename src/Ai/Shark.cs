/*
 * Drives a shark in a Unity scene, advanced one frame at a time through the public Step method
 * rather than Update. Every Step first moves and turns toward the current _target, then picks a
 * behaviour: patrolling waypoints, hunting the player while the player is below y 0, or running a
 * timed event that seeks the nearest construction, shakes the camera and removes that construction
 * when the destroy timer runs out unless ApplyDamage ends it first. Target, ForceMove and SlowMove
 * set the target, stop distance and top speed that Move and Turn read on the following Step. New
 * players are spared hunting and events until a wooden spear is crafted.
 */
using System.Linq;
using DG.Tweening;
using Markers.Models;
using Markers.Signals;
using Save.Models;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;
using Setting.Models;
using Statistics;
using Statistics.Models;
using Survival.Controllers;
using Survival.Signals;
using Survival.Windows;
using Quests;
using Statistics.Signals;

namespace Survival.Ai
{
    public class Shark : MonoBehaviour
    {
        /// <summary>
        /// Waypoint route; indices wrap modulo its Length in NextPoint.
        /// </summary>
        [SerializeField] private Other.SharkWaypoints _area;
        [SerializeField] private int _currentWaypoint;

        [SerializeField] private float _speedMax = 3;
        /// <summary>
        /// Acceleration per second is _moveSpeed times _forceSpeed; with these defaults 0.01 × 1.3
        /// = 0.013 units/s², so reaching 3 units/s from rest takes about 231 seconds.
        /// </summary>
        [SerializeField] private float _moveSpeed = 0.01f;
        /// <summary>
        /// Deceleration per second, applied once inside the stop distance.
        /// </summary>
        [SerializeField] private float _stopSpeed = 0.1f;
        [SerializeField] private float _forceSpeed = 1.3f;
        [SerializeField] private float _turnSpeed = 6;
        
        private CharacterController _character;
        
        private Vector3 _target;
        
        [Inject] private Views.Movement _player;
        /// <summary>
        /// Base bite damage; RefreshRates halves it with integer division while no bite has been
        /// recorded.
        /// </summary>
        [SerializeField] private int _rate;
        [SerializeField] private Vector3 _offsetPosition;
        [SerializeField] private Vector3 _offsetRotation;

        private bool _action;
        private bool _event;
        /// <summary>
        /// Seconds between the end of one event (or the start of play) and the next.
        /// </summary>
        [SerializeField] private float _eventTime;
        [SerializeField] private float _firstEventTime = 420;
        /// <summary>
        /// Game time at which the next event starts; Step compares Time.time against it.
        /// </summary>
        private float _delay;
        private float _actualSpeed;
        [SerializeField] private LayerMask _layer;
        /// <summary>
        /// Seconds between vibration pulses while the shark is attacking a construction.
        /// </summary>
        private float _vibrateDelay = 4;

        [Inject] private Signals.Damage _damage;
        [Inject] private Signals.DamageWithPosition _damageWithPosition;
        [Inject] private Pause _onPause;
        [Inject] private ListenMarker _listenMarker;
        [Inject] private UnlistenMarker _unlistenMarker;
        
        [Inject] private GameSettings _settings;
        
        [Inject] private PlayerManager _playerManager;
        [Inject] private TutorialManager _tutorialManager;
        [Inject] private StatisticsManager _statistics;
        [Inject] private StatisticEvent _statisticEvent;
        
        [Inject] private StatisticsInc _statisticsInc;
        [Inject] private EventMessage _eventMessage;

        /// <summary>
        /// Statistic whose first recorded craft ends the new-player grace period.
        /// </summary>
        private const string _eventName = "craft.item.WoodenSpear";
        [Inject] private Construct.Model.Builder _builder;
        private Construct.Model.ConstructionInstance _currentElement;
        
        [SerializeField] private AudioSource _audioSource;
        [SerializeField] private AudioClip _soundEnter;
        [SerializeField] private AudioClip _soundDestroy;
        [SerializeField] private GameObject _circles;
        private Marker _sharkMarker;

        private Animator _cameraAnimator;

        private Vector3 _moveDirection;
        private float _huntTime;
        private float _nextTime;
        private float _vibrateTime;
        private bool _isPause;

        public bool IsPaused => _isPause;

        [SerializeField] private float _destroyTime;
        private float _destroyTimer;

        private float _stopDistance;

        private bool _isNewPlayer;

        /// <summary>
        /// Seconds left until _delay, saved while paused so pause time is not counted.
        /// </summary>
        private float _timerStoped;

        private int _currentRate;
        /// <summary>
        /// Bite count loaded from save data; only zero versus non-zero matters here.
        /// </summary>
        private int _bites;
        
        private void Start()
        {
            _character = GetComponent<CharacterController>();
            _cameraAnimator = Camera.main.GetComponent<Animator>();
            
            // RandomPoint runs first so the shark is placed on a waypoint and has a target before
            // the first Step.
            RandomPoint();
            _actualSpeed = _speedMax;

            // Pausing stores how far _delay is from now and resuming rebuilds it from that, so
            // paused time does not bring the event closer: _delay 500 paused at 450 stores 50, and
            // resuming at 600 gives 650.
            _onPause.Listen((b) =>
            {
                _isPause = b;
                if (_isPause)
                {
                    _audioSource.Pause();
                    SetScreenAnim(false);
                    _timerStoped = _delay - Time.time;
                }
                else
                {
                    _audioSource.UnPause();
                    if (_event)
                        SetScreenAnim(true);
                    _delay = Time.time + _timerStoped;
                }
            });
            
            // A missing player record or a finished tutorial schedules the first event _eventTime
            // seconds out; otherwise SetNewPlayer decides whether the grace period applies.
            if (_playerManager.GetPlayerJson() == null || _playerManager.GetPlayerJson().IsDoneTutorial)
            {
                _isNewPlayer = false;
                _delay = Time.time + _eventTime;
            }
            else SetNewPlayer();
        }

        /// <summary>
        /// Keeps _isNewPlayer true and subscribes to the spear statistic only when that item has
        /// never been crafted; if it has, nothing here changes.
        /// </summary>
        public void SetNewPlayer()
        {
            var entryNewPlayer = _statistics.GetLocalEntry(_eventName);
            if (entryNewPlayer == null || entryNewPlayer.Total == 0)
            {
                _statistics.Listen(_eventName);
                _statisticEvent.Listen(OnStatisticEvent);
                _isNewPlayer = true;
            }
        }

        /// <summary>
        /// Ends the grace period on the first statistic event for the spear and drops both
        /// subscriptions, so it runs once.
        /// </summary>
        private void OnStatisticEvent(string uid, StatisticEntry entry)
        {
            if (uid == _eventName)
            {
                _isNewPlayer = false;
                _statistics.Unlisten(_eventName);
                _statisticEvent.Unlisten(OnStatisticEvent);
            }
        }

        /// <summary>
        /// Clears the grace period and sets the saved remaining time to _eventTime, which becomes
        /// the new _delay the next time the pause listener receives false.
        /// </summary>
        public void StartEvent()
        {
            _isNewPlayer = false;
            _timerStoped = _eventTime;
        }

        private void OnTutorial()
        {
            StartEvent();
        }

        /// <summary>
        /// Move and Turn use the target chosen on the previous Step, so behaviour changes below
        /// take effect one frame later.
        /// </summary>
        public void Step()
        {
            Move();
            
            Turn();

            // Keeps the map marker on the shark each frame while an event marker exists.
            if (_sharkMarker != null)
            {
                _sharkMarker.Position = transform.position;
            }
            
            // Once set, _event stays true until Event finds no construction or EndEvent runs.
            if (!_isNewPlayer && Time.time > _delay)
            {
                _event = true;
            }

            if (!_event)
            {
                if (_player.transform.position.y < 0 && !_isNewPlayer)
                    Hunt();
                else
                    Patrol();
            }
            else
            {
                // Event keeps being called until the shark has stopped next to its construction
                // and EventStart sets _action.
                if (!_action)
                    Event();

                if (_action)
                {
                    // While attacking, the destroy timer counts down in game seconds and the
                    // device vibrates every _vibrateDelay seconds; at zero the construction is
                    // removed.
                    if (_destroyTimer <= 0)
                        EndEvent();
                    else
                    {
                        if(_vibrateTime < Time.time)
                        {
                            _settings.HandleVibration();
                            _vibrateTime = Time.time + _vibrateDelay;
                        }
                        _destroyTimer -= Time.deltaTime;
                    }
                }
            }


        }

        /// <summary>
        /// Chases the player at full speed with a stop distance of 1; a bite lands only once the
        /// shark has braked to speed 0 within 1 unit of the y 0 point above the player, and at most
        /// once every 2 seconds.
        /// </summary>
        private void Hunt()
        {
            ForceMove();
            Target(_player.transform.position, 1f);
            
            if (_actualSpeed == 0 && _moveDirection.sqrMagnitude < 1)
            {
                if (Time.time - _huntTime > 2)
                {
                    // RefreshRates runs before the damage signal, which SharkManager uses to
                    // increment the bite count when save data is loaded, so with _rate 20 the
                    // first bite deals 10 and later bites 20.
                    RefreshRates();
                    _huntTime = Time.time;
                    _damage.Fire("Shark", _currentRate);
                    _damageWithPosition.Fire("Shark", _currentRate, transform.position);
                }
            }
        }

        private void Patrol()
        {
            // гоняем акулу по маршруту
            DestroyMarker();
            SlowMove();
            // Switches waypoint once within about 3.16 units (squared distance 10), before the
            // 1-unit stop distance is reached, so the shark keeps accelerating along the route
            // instead of braking at each point.
            if (_moveDirection.sqrMagnitude <= 10)
                NextPoint();
        }

        /// <summary>
        /// Clears the target construction before EndEvent so the event ends without removing it.
        /// </summary>
        public void ApplyDamage()
        {
            _currentElement = null;
            EndEvent();
        }

        /// <summary>
        /// Starts an event at once: _delay 0 makes the next Step set _event, and the destroy timer
        /// is preset to _destroyTime.
        /// </summary>
        public void OnEvent()
        {
            _destroyTimer = _destroyTime;
            _delay = 0; 
            _isNewPlayer = false;
            Event();
        }

        /// <summary>
        /// With no construction chosen, looks for colliders on _layer within 200 units whose
        /// position y is exactly 0 and targets the nearest with stop distance 5, which the squared
        /// comparison in Move turns into about 2.24 units; if none qualifies, the event is dropped
        /// and rescheduled.
        /// </summary>
        private void Event()
        {
            if (_currentElement == null)
            {
                var colliders = Physics.OverlapSphere(transform.position, 200f, _layer);

                if (colliders.Length > 0)
                {
                    var list = colliders.ToList()
                        .FindAll((f) => f.transform.position.y == 0);
                    var ordered =
                        from target in list 
                        orderby Vector3.Distance(target.transform.position, transform.position) select target;
                    var element = ordered.FirstOrDefault();
                    if (element != null)
                    {
                        // The stored element is the ConstructionInstance on that collider's
                        // object; its Uid is what EndEvent removes.
                        _currentElement = element.GetComponent<Construct.Model.ConstructionInstance>();
                        
                        Target(element.transform.position, 5f);
                        ForceMove();
                    }
                }

                if (_currentElement == null)
                {
                    _delay = Time.time + _eventTime;
                    _event = false;
                }
            }
            else if (!_action && _actualSpeed == 0)
            {
                EventStart();
            }
        }

        /// <summary>
        /// Starts the attack: looped entry sound, map marker, camera shake and the start message.
        /// </summary>
        private void EventStart()
        {
            _action = true;

            _audioSource.clip = _soundEnter;
            _audioSource.loop = true;
            _audioSource.Play();
            
            SetMarker();
            
            SetScreenAnim(true);
            // The "shark.event" entry is read before it is incremented, so the first shark event
            // ever gets a 100000000-second timer, over three years of play, leaving ApplyDamage as
            // the practical way to end it; later events use _destroyTime.
            var entry = _statistics.GetEntry("shark.event");
            if (entry == null || entry.Total == 0)
            {
                _statisticsInc.Fire("shark.event");
                _destroyTimer = 100000000f;
                _eventMessage.Fire("SharkAttack", EventMessageType.Start);
            }
            else
            {
                _statisticsInc.Fire("shark.event");
                _eventMessage.Fire("SharkAttack", EventMessageType.Start);
                _destroyTimer = _destroyTime;
            }
        }

        private void EndEvent()
        {
            // Turning loop off lets the entry clip finish its current pass while the destroy sound
            // plays over it.
            _audioSource.loop = false;
            _audioSource.PlayOneShot(_soundDestroy);
            
            _eventMessage.Fire("SharkAttack", EventMessageType.Finish);
            
            // Only a construction still held here is removed and counted; ApplyDamage nulls it
            // first.
            if (_currentElement != null)
            {
                _builder.RemoveObject(_currentElement.Uid);
                _currentElement = null;
                _statisticsInc.Fire("shark.destroyBuild");
                _eventMessage.Fire("SharkDestroy", EventMessageType.Timer);
            }
            
            // Reschedules the next event, clears both flags and heads slowly to the next waypoint;
            // the marker stays until a later Patrol step calls DestroyMarker.
            _delay = Time.time + _eventTime;
            _event = false;
            _action = false;
            NextPoint();
            SlowMove();
            
            SetScreenAnim(false);
        }
        
        private void SetScreenAnim(bool cond)
        {
            _cameraAnimator.SetBool("Shaking", cond);
        }

        /// <summary>
        /// Creates and registers the marker only once; Step moves it with the shark.
        /// </summary>
        private void SetMarker()
        {
            if (_sharkMarker == null)
            {
                _sharkMarker = new Marker("shark", "fin_quest", transform.position, 0.1f, Color.red,
                    false, true, null);
                _circles.SetActive(true);
                _listenMarker.Fire(_sharkMarker);
            }
        }

        private void DestroyMarker()
        {
            if (_sharkMarker != null)
            {
                _unlistenMarker.Fire(_sharkMarker);
                _sharkMarker = null;
            }
            
            // The circles are hidden even when there was no marker.
            _circles.SetActive(false);
        }

        public void Load(SharkJson json)
        {
            _bites = json.BitesCount;
        }

        /// <summary>
        /// _rate 5 with no recorded bites gives 5 / 2 = 2.
        /// </summary>
        private void RefreshRates()
        {
            _currentRate = _bites == 0 ? _rate/2 : _rate;
        }

        private void Target(Vector3 target, float stopDistance)
        {
            // Zeroing y keeps every target on the y 0 plane; stopDistance is compared with a
            // squared distance in Move.
            target.y = 0;
            _target = target;
            _stopDistance = stopDistance;
        }

        /// <summary>
        /// Brakes by _stopSpeed per second inside the stop distance and otherwise accelerates by
        /// _moveSpeed × _forceSpeed per second, both clamped to 0.._speedMax; the step is
        /// horizontal because y is zeroed after normalising.
        /// </summary>
        private void Move()
        {
            _moveDirection = _target - transform.position;
            

            if (_moveDirection.sqrMagnitude <= _stopDistance)
            {
                _actualSpeed -= _stopSpeed * Time.deltaTime;
                // Lowering _speedMax through SlowMove clamps a faster shark down to 1 on the next
                // Move.
                _actualSpeed = Mathf.Clamp(_actualSpeed, 0, _speedMax);
            }
            else
            {
                _actualSpeed += _moveSpeed * _forceSpeed * Time.deltaTime;
                _actualSpeed = Mathf.Clamp(_actualSpeed, 0, _speedMax);
            }

            var newMove = _moveDirection.normalized;
            newMove.y = 0;
            
            _character.Move(newMove * _actualSpeed * Time.deltaTime);
            
            // The circles are turned toward the player every frame, shown or not.
            _circles.transform.LookAt(_player.transform);
        }

        /// <summary>
        /// ForceMove and SlowMove overwrite the serialized _speedMax, so the inspector value only
        /// lasts until the first call.
        /// </summary>
        private void ForceMove()
        {
            _speedMax = 3f;
        }

        private void SlowMove()
        {
            _speedMax = 1f;
        }

        /// <summary>
        /// Slerp with t = _turnSpeed × deltaTime closes a share of the remaining angle each frame:
        /// 6 at 60 frames per second closes 10%.
        /// </summary>
        private void Turn()
        {
            var lookTarget = _target - transform.position;
            float singleStep = _turnSpeed * Time.deltaTime;
            Quaternion toRotation = Quaternion.LookRotation(lookTarget);
            
            transform.rotation = Quaternion.Slerp(transform.rotation, toRotation, singleStep);
        }
        
        #region Waypoints And Attacks
        /// <summary>
        /// Setting the index does not retarget; the new value matters when NextPoint next advances
        /// from it.
        /// </summary>
        public int CurrentWaypoint 
        {
            get => _currentWaypoint;
            set => _currentWaypoint = value;
        }

        private void NextPoint()
        {
            _currentWaypoint = (_currentWaypoint + 1) % _area.Length;
            Target(_area.GetPoint(_currentWaypoint), 1f);
        }

        private void RandomPoint()
        {
            // Picks a waypoint at random and teleports the shark onto it at y 0; Random.Range with
            // ints excludes the upper bound.
            _currentWaypoint = Random.Range(0, _area.Length) % _area.Length;
            Target(_area.GetPoint(_currentWaypoint), 1f);
            transform.position = _target;
        }
        #endregion
        

        /// <summary>
        /// Editor-only sphere showing the current target.
        /// </summary>
        private void OnDrawGizmos()
        {
            Gizmos.DrawSphere(_target, .5f);
        }
    }
}
