/*
 * Animates a tutorial finger and stick. While _move is set, both circle their start points at
 * radius 80, the finger offset 45 units lower. The angle, in radians, drops by _speed per second,
 * so the motion runs clockwise. OnEnable restarts the motion and subscribes to the UIStick's
 * OnTouch. A touch stops the motion, and the finger then tracks the stick's world position every
 * frame.
 */
using UnityEngine;
using Acme.Joys;


public class TutorMoveFingerRotate : MonoBehaviour
{
    
    private float _angle = 0f;
    [SerializeField]
    private float _speed;
    [SerializeField]
    private UIStick _uiStick;
    [SerializeField]
    private Transform _stick;

    private Vector3  _localCenterFinger;
    private Vector3 _localCenterStick;
    private float _radius = 80f;
    private Vector3 _localFigerDown = new Vector3(0, -45f, 0);
    private Vector3 _vectTemp;
    
    private bool _move = false;
    private void Start()
    {
            _localCenterFinger = transform.localPosition;
            _localCenterStick = _stick.localPosition;
            _angle = 0f;
    }

    private void Update()
    {
        if (_move)
        {
            _vectTemp.x = Mathf.Cos(_angle);
            _vectTemp.y = Mathf.Sin(_angle);
            transform.localPosition=_localCenterFinger + _localFigerDown + _vectTemp * _radius;
            _stick.localPosition=_localCenterStick + _vectTemp * _radius;
            _angle  -= _speed * Time.deltaTime;
        }
        else
        {
            transform.position = _stick.position;
        }
        
        
        
    }

    private void OnTouch()
    {
        _move = false;
    }

    private void OnEnable()
    {
        _move = true;
        _uiStick.OnTouch+=OnTouch;
    }

    private void OnDisable()
    {
        _uiStick.OnTouch -= OnTouch;

    }
}
