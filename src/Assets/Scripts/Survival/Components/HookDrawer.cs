/*
 * Throws a hook from the hand along a simulated arc and draws a line from the hand to the hook
 * every frame. Once the hook comes to rest, it gathers overlapping pickable objects as its
 * children. Repeated PressStart calls step a press state from None to Drop to Pull, and Press
 * reports a 0..1 force for the current step. Drop launches the hook with the last Drop-state
 * force, the Pull step lets the hook be dragged toward the camera while held, and Take ends the
 * throw and returns the collected item ids. Listen must supply callbacks before the hook lands,
 * since a hit invokes them directly.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Survival.Components;
using Survival.Components.Tags;
using Survival.Controllers;
using Survival.Signals;
using Survival.Windows;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

namespace Survival.Drawers
{
    public class HookDrawer : MonoBehaviour
    {
        [Inject] private ArmsDrawer _armsDrawer;

        [Inject] private AddSpecialItem _getSpecial;
        [Inject] private EventMessage _eventMessage;

        [SerializeField] private LineRenderer _line;

        [SerializeField] private float _speed;
        [SerializeField] private float _gravity;

        private Transform _camera;
        private Transform _hand;

        private Vector3 _velocity;
        private Vector3 _position;
        private Vector3 _previous;
        private RaycastHit _hit;

        [SerializeField] private LayerMask _mask;
        [SerializeField] private LayerMask _maskHit;
        [SerializeField] private float _hookBackSpeed = 3;

        [Header("-----Drop Object Mesh-----")]
        [SerializeField] private MeshFilter _mesh;

        private bool _flying = false;
        /// <summary>
        /// Set by Listen and cleared by Unlisten. Update calls _onCollide with the horizontal
        /// hook-to-camera distance when the hook hits something tagged Water or Item, and calls
        /// _onMiss on any other hit.
        /// </summary>
        private Action<double> _onCollide;
        private Action _onMiss;

        /// <summary>
        /// Objects caught while the hook rests; Take destroys them and clears the list.
        /// </summary>
        private readonly List<PickableComponent> _pickable = new List<PickableComponent>();

        public bool Flying => _flying;

        private int _defaultMask;
        private float _pressTime;
        private float _actionTime = 0.1f;
        private Quaternion _finalLook = Quaternion.identity;
        private float _force;

        private float _hookStartPullDist;
        private Vector2 _vector2Temp1;
        private Vector2 _vector2Temp2;

        /// <summary>
        /// Caches the hand and main camera transforms, then hides the hook until Drop activates it.
        /// </summary>
        private void Start()
        {
            _hand = FindObjectOfType<HandTag>().transform;
            _camera = Camera.main.transform;
            gameObject.SetActive(false);
            _defaultMask = LayerMask.NameToLayer("Default");
        }

        private void Update()
        {
            // The line endpoints follow the hand and the hook every frame, whether the hook is
            // flying, resting or being pulled.
            _line.SetPosition(0, _hand.position);
            _line.SetPosition(1, transform.position);
            if (_flying)
            {
                // Euler integration: the position advances by velocity, then the segment from the
                // previous position is raycast so that a fast hook cannot pass through thin
                // colliders between frames.
                _position += _velocity * Time.deltaTime;

                Vector3 move = _position - _previous;
                float dist = move.magnitude;
                move /= dist;
                // Only colliders in _maskHit stop the flight; the hook snaps to the hit point and
                // stops flying even when the surface counts as a miss.
                if (dist > 0 && Physics.Raycast(_previous, move, out _hit, dist, _maskHit))
                {
                    _flying = false;
                    _position = _hit.point;
                    transform.position = _hit.point;
                    
                    if (_hit.collider.CompareTag("Water") || _hit.collider.CompareTag("Item"))
                    {
                        // Keeps only the y and z angles and zeroes the x angle; HookMoveToCam
                        // later lerps toward this rotation so the hook levels out while pulled.
                        _finalLook = Quaternion.Euler(0, transform.eulerAngles.y, transform.eulerAngles.z);
                        _onCollide(HookDistanceAtCamInV2());
                    }

                    else
                    {
                        _onMiss();
                        _eventMessage.Fire("HookNotEnoughDistance", EventMessageType.Timer);
                    }
                }

                // _previous takes the transform position from before this frame's move, so the
                // next raycast starts where the hook was last drawn.
                _previous = transform.position;
                transform.position = _position;

                // Gravity is applied after the move, so the first frame after Drop follows the
                // launch velocity unchanged.
                _velocity -= new Vector3(0, _gravity, 0) * Time.deltaTime;
                if (dist > 0)
                    transform.rotation = Quaternion.LookRotation(move);
            }
            
            else
            {
                // When not flying, every collider in _mask within radius 1 stops floating and is
                // made unpickable. It is then parented to the hook and tweened to the hook's local
                // origin over 0.4 s, after which it travels with the hook.
                Collider[] colliders = Physics.OverlapSphere(transform.position, 1f, _mask);
                foreach (var collider in colliders)
                {
                    D.Log("Overlap", collider.name);
                    var floatScript = collider.GetComponent<FloatingItemComponent>();
                    if(floatScript) {
                        floatScript.IsFloating = false;
                    }
                    
                    var pickable = collider.GetComponent<PickableComponent>();
                    pickable.Disable();
                    pickable.IsPickable = false;

                    collider.transform
                        .SetParent(transform);
                    
                    collider.transform
                        .DOLocalMove(new Vector3(), 0.4f);
                    
                    _pickable.Add(pickable);
                }
            }
            
            // _pull is set by the third PressStart and cleared by StopPress, so pulling lasts only
            // while the press is held.
            if (_pull) HookMoveToCam();
        }

        /// <summary>
        /// Moves only in x and z toward the camera and keeps the hook's height. The step is _speed
        /// / _hookBackSpeed per second, so a speed of 30 with a back speed of 3 gives 10 units per
        /// second.
        /// </summary>
        private void HookMoveToCam()
        {
            if (transform.rotation != _finalLook)
                transform.rotation = Quaternion.Lerp(transform.rotation, _finalLook, 60f * Time.deltaTime);
            
            transform.position = Vector3.MoveTowards(transform.position,
                new Vector3(_camera.position.x, transform.position.y, _camera.position.z),
                _speed / _hookBackSpeed * Time.deltaTime);
        }
        
        /// <summary>
        /// Distance in the horizontal plane between the hook and the camera, ignoring height.
        /// </summary>
        private float HookDistanceAtCamInV2()
        {
            _vector2Temp1.Set(transform.position.x, transform.position.z);
            _vector2Temp2.Set(_camera.position.x, _camera.position.z);

            return Mathf.Clamp(Vector2.Distance(_vector2Temp1, _vector2Temp2), 0, int.MaxValue);
        }

        /// <summary>
        /// Starts a throw from the hand, facing the camera's direction, using the _force stored by
        /// the latest Press call. With a force of 1 and a speed of 20, the local velocity is (0, 5,
        /// 20), a slightly rising arc.
        /// </summary>
        public void Drop()
        {
            _line.positionCount = 2;    
            transform.position = _hand.transform.position;
            transform.rotation = _camera.transform.rotation;
            gameObject.SetActive(true);
            _position = transform.position;
            _previous = _position;
            _velocity = _speed * transform.TransformDirection(new Vector3(0.0f, 0.25f, 1.0f) * _force);
            _flying = true;
        }

        /// <summary>
        /// Hides the hook, zeroes the line, and sorts caught items: special ones are fired through
        /// _getSpecial, and the rest are returned as uids. Every caught object is destroyed and the
        /// state returns to None. The failure message fires only when nothing at all was caught.
        /// </summary>
        public string[] Take()
        {
            gameObject.SetActive(false);
            _line.SetPosition(0, Vector3.zero);
            _line.SetPosition(1, Vector3.zero);
            var uids = new List<string>();

            var isSpecialItem = false;
            
            for (var i = 0; i < _pickable.Count; i++)
            {
                if (!_pickable[i].Special)
                    uids.Add(_pickable[i].Uid);
                
                else
                {
                    _getSpecial.Fire(_pickable[i].Uid);
                    isSpecialItem = true;
                }
                
                _pickable[i].Destroy();
            }

            _pickable.Clear();
            _state = HookState.None;
            
            if (uids.Count == 0 && !isSpecialItem) _eventMessage.Fire("HookingNotSucces", EventMessageType.Timer);
             
            return uids.ToArray();
        }

        public void Listen(Action<double> onCollide, Action onMiss)
        {
            _onCollide = onCollide;
            _onMiss = onMiss;
        }

        public void Unlisten()
        {
            _onCollide = null;
            _onMiss = null;
        }

        private string _objectName;

        /// <summary>
        /// Each call advances one step. None goes to Drop, which records the press time and copies
        /// the held item's mesh. Drop goes to Pull, which records the starting horizontal distance.
        /// In Pull, the call turns pulling on.
        /// </summary>
        public void PressStart()
        {
            if (_state == HookState.None)
            {
                SetDropObjectMesh();
                _state = HookState.Drop;
                _pressTime = Time.time;
            }

            else if (_state == HookState.Drop)
            {
                _state = HookState.Pull;
                _hookStartPullDist = HookDistanceAtCamInV2();
            }

            else
                _pull = true;
        }

        private void SetDropObjectMesh()
        {
            var current = _armsDrawer.Current;
            
            // Skips the copy when nothing is held or when an object with the same name was already
            // copied.
            if (current == null || _objectName == current.name) return;

            var meshFilter = current.GetComponentInChildren<MeshFilter>();
            
            _mesh.mesh = meshFilter.mesh;
            _objectName = current.name;
        }

        /// <summary>
        /// In Drop, force grows linearly with hold time and saturates after _actionTime (0.1 s), so
        /// a 0.05 s hold gives 0.5. In Pull, force is the remaining fraction of the starting
        /// distance, so 6 of 12 units gives 0.5. A starting distance of zero yields 0 instead of
        /// dividing by zero.
        /// </summary>
        public float Press()
        {
            _force = 0f;
            if (_state == HookState.Drop)
            {
                _force = Mathf.Clamp((Time.time - _pressTime) / _actionTime, 0, 1);
            }
            
            else if (_state == HookState.Pull)
            {
                _force = _hookStartPullDist == 0 ? 0 : HookDistanceAtCamInV2() / _hookStartPullDist;
            }

            return _force;
        }

        public void Release() {}

        private enum HookState
        {
            None,
            Drop,
            Pull
        }

        private HookState _state = HookState.None;

        public void StopPress()
        {
            _pull = false;
        }

        private bool _pull;

        /// <summary>
        /// Returns to None and stops pulling without touching caught objects.
        /// </summary>
        public void HookDefaulState()
        {
            _state = HookState.None;
            StopPress();
        }
    }
}
