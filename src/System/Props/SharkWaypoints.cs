/*
 * Builds a ring of evenly spaced waypoints in Awake, also in edit mode, and lets callers read them
 * by index; SetSizeArea rebuilds the ring for a new radius. Each point has x and z on a circle of
 * that radius, and y equal to the object's height at the moment the ring is built.
 */
using UnityEngine;

namespace Other
{
    [ExecuteInEditMode]
    public class SharkWaypoints : MonoBehaviour
    {
        [SerializeField] private float _radius;

        [SerializeField] private int _length;

        [SerializeField] private bool _gizmos;

        private Vector3[] _points;

        public Vector3 GetPoint(int index)
        {
            return _points[index];
        }

        public int Length => _points.Length;

        private void Awake()
        {
            SetSizeArea(_radius);
        }

        public void SetSizeArea(float radius)
        {
            // Raises the vertex count to at least 16 and writes it back to the serialized field.
            _length = Mathf.Max(_length, 16);
            Create(radius, _length);
        }


        private void Create(float radius, int vertices)
        {
            _points = new Vector3[vertices];
            // Step angle in radians: 16 vertices give pi/8, so point 4 lies at 90 degrees, at (0,
            // y, radius).
            var angle = 2 * Mathf.PI / vertices;

            for (int i = 0; i < vertices; i++)
            {
                var rads = angle * i;
                _points[i] = new Vector3(Mathf.Cos(rads) * radius, transform.position.y, Mathf.Sin(rads) * radius);
            }
        }

        private void OnDrawGizmos()
        {
            if (!_gizmos) return;

            for (int i = 0; i < _points.Length; i++)
            {
                Gizmos.color = Color.yellow;
                Gizmos.DrawSphere(_points[i] + transform.position, 0.25f);
                Gizmos.color = Color.green;
                // Wraps from the last point back to the first to close the loop.
                var nextPoint = (i == _points.Length - 1) ? _points[0] : _points[i + 1];
                Gizmos.DrawLine(_points[i], nextPoint);
            }
        }
    }
}
