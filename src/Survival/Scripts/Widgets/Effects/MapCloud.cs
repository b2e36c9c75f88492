/*
 * Scrolls a cloud endlessly along its local z axis. Awake records the starting z, and each
 * OnEnable snaps the cloud back to it. It then starts a linear tween that moves _length units
 * forward over _duration and restarts from the beginning on every loop.
 */
using DG.Tweening;
using UnityEngine;

namespace Survival.Widgets
{
    public class MapCloud : MonoBehaviour
    {
        [SerializeField] private float _duration;

        private float _zStart;

        [SerializeField] private float _length = 50;

        private void Awake()
        {
            _zStart = transform.localPosition.z;
        }

        public void OnEnable()
        {
            transform.DOKill(true);
            var position = transform.localPosition;
            position.z = _zStart;
            transform.localPosition = position;
            transform.DOLocalMoveZ(_zStart + _length, _duration)
                .SetEase(Ease.Linear)
                .SetLoops(9999);
        }
    }
}
