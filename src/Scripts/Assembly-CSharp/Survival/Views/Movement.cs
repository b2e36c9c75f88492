/*
 * Drives a first-person body through a CharacterController and turns it by accumulated, clamped
 * angles. Yaw turns the root about up and Pitch turns the first child about left, both relative to
 * the rotation captured in Awake. Move converts a local velocity to world space each frame and
 * records ground contact. Awake subscribes to damage, tutorial-step, look-at and level-unload
 * signals, and the unload signal runs Dispose to remove them. Ladder contacts are kept in a list,
 * and Update measures the oldest one against the view direction while the application has focus.
 */
using System.Collections.Generic;
using Survival.Signals;
using UnityEngine;
using Zenject;

namespace Survival.Views
{
    [RequireComponent(typeof(CharacterController))]

    public class Movement : MonoBehaviour
    {
        [SerializeField] 
        private AudioSource _audio;
        [SerializeField]
        private AudioClip _getDamageAudioClip;
        
        [Inject] 
        private Damage _onDamage;

        [Inject]
        private TutorialStepDone _stepDone;
        
        [Inject] 
        private PlayerLookAt _playerLookAt;

        [Inject] 
        private LoadLevelManager.Signals.UnloadLevel _unloadLevel;
        
        private CharacterController _controller;

        private Quaternion _rotation;

        private Transform _transform;
        private Transform _child;

        private bool _grounded;

        private float _yaw;
        private float _pitch;
        
        public float GroundDistance { get; private set; }
        
        private RaycastHit _hit;

        private bool _tutorial;

        /// <summary>
        /// Climbing needs a touched ladder whose horizontal direction lies within 150 degrees of
        /// forward; a ladder directly behind gives 180 and is refused.
        /// </summary>
        public bool UseLadder => _touchLadder && _lookAngle < 150;
        
        private List<GameObject> _usedLadder = new List<GameObject>();
        
        private bool _touchLadder;

        private float _lookAngle;
        
        public bool Grounded
        {
            get { return _grounded; }
        }
        
        public Vector3 Position
        {
            get { return _transform.position; }
        }

        public Vector3 Velocity
        {
            get { return _controller.velocity; }
        }

        public void Yaw(float angle, float clamp)
        {
            _yaw = Clamp(_yaw + angle, clamp);

            _transform.localRotation = _rotation * Quaternion.AngleAxis(_yaw, Vector3.up);
        }

        public void Pitch(float angle, float clamp)
        {
            _pitch = Clamp(_pitch + angle, clamp);

            _child.localRotation = _rotation * Quaternion.AngleAxis(_pitch, Vector3.left);
        }

        private void Awake()
        {
            _controller = GetComponent<CharacterController>();

            _transform = transform;
            // The pitch pivot is the first child, so the object needs at least one child.
            _child = _transform.GetChild(0);
            _rotation = transform.localRotation;
            
            _onDamage.Listen(PlayAudio);
            _stepDone.Listen(OnTouch);
            
            _playerLookAt.Listen(FocusOn);
            
            _unloadLevel.Listen(Dispose);
        }
        
        private void Dispose()
        {
            _onDamage.Unlisten(PlayAudio);
            _stepDone.Unlisten(OnTouch);
            
            _playerLookAt.Unlisten(FocusOn);

            _unloadLevel.Unlisten(Dispose);
        }

        private void PlayAudio(string s, int i)
        {
            Play(_getDamageAudioClip);
        }

        private void OnTouch(string uid)
        {
            if (uid == "Move")
            {
                _tutorial = true;
            }
        }
        
        public void Play(AudioClip clip)
        {
            _audio.PlayOneShot(clip);
        }
        
        public void Move(ref Vector3 velocity)
        {
            // Velocity is local and per second; scaling by deltaTime turns it into a per-frame
            // displacement, and grounded is true only if the capsule's bottom hit something during
            // this move.
            var flags = _controller.Move(_transform.TransformDirection(velocity) * Time.deltaTime);

            _grounded = ((flags & CollisionFlags.Below) != 0);
        }

        /// <summary>
        /// Wraps once by 360 and then limits to plus or minus half; with half 80, 370 becomes 10,
        /// -400 becomes -40 and 100 is clamped to 80.
        /// </summary>
        private static float Clamp(float angle, float half)
        {
            if (angle < -360)
                angle += 360;
            if (angle > 360)
                angle -= 360;

            return Mathf.Clamp(angle, -half, half);
        }

        public bool IsSwimming()
        {
            // Casts a 0.25 sphere up to 10 units downward against the Foundation and Water layers,
            // so swimming means the first hit below is tagged Water; GroundDistance is refreshed
            // from the same hit on every call.
            var cond = Physics.SphereCast
                (transform.position, 0.25f, -transform.up, out _hit, 10f, LayerMask.GetMask("Foundation", "Water")) && _hit.collider.CompareTag("Water");

            GroundDistance = _hit.distance;

            return cond;
        }

        private void Update()
        {
            if (_hasFocus == false) return;
            
            if (_touchLadder)
            {
                // The angle is measured on the XZ plane to the first ladder in the list, the
                // oldest one still touched.
                var ladder = new Vector2(_usedLadder[0].transform.position.x, _usedLadder[0].transform.position.z);
                var position = new Vector2(transform.position.x, transform.position.z);
                var forward = new Vector2(transform.forward.x, transform.forward.z);

                var toLadder = ladder - position;
                
                _lookAngle = Vector2.Angle(forward, toLadder);
            }
            
            if (_tutorial)
            {
                // After the Move tutorial step, looking 15 to 20 degrees to either side of world
                // yaw zero fires the Look step once.
                if ((_child.eulerAngles.y > 340.0f && _child.eulerAngles.y < 345.0f) ||
                    (_child.eulerAngles.y > 15.0f && _child.eulerAngles.y < 20.0f))
                {
                    _tutorial = false;
                    _stepDone.Fire("Look");
                }
            }
        }

        public void FocusOn(Vector3 position)
        {
            var point = position - _child.position;

            var look = Quaternion.LookRotation(point.normalized, _child.up);

            // Only the stored angles change here, with x negated because Pitch turns about left;
            // the view moves on the next Yaw and Pitch calls, which also clamp them.
            _pitch = -look.eulerAngles.x;
            _yaw = look.eulerAngles.y;
        }

        public void EnterLadder(GameObject obj)
        {
            _usedLadder.Add(obj);
            _touchLadder = true;
        }

        public void ExitLadder(GameObject obj)
        {
            // Entries are removed one at a time, so an object entered twice needs two exits before
            // ladder contact ends.
            _usedLadder.Remove(obj);

            if (_usedLadder.Count == 0)
            {
                _touchLadder = false;
            }
        }

        private bool _hasFocus = true;
        private void OnApplicationFocus(bool hasFocus)
        {
            _hasFocus = hasFocus;
        }
    }
}
