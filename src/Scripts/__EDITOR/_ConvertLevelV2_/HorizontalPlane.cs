/*
 * Intersects the ray through the screen center of the camera captured at construction with a
 * horizontal plane. The plane sits at the snapped floor of a position, or one cell height above
 * it, and the method returns the world hit point.
 */
namespace Construct.Model
{
    using UnityEngine;

    public class HorizontalPlane
    {
        private readonly Coordinates _coordinates;
        private readonly Camera _camera;
            
        public HorizontalPlane(Coordinates coordinates)
        {
            _coordinates = coordinates;
            _camera = Camera.main;
        }
            
        public bool Cast(Vector3 position, Quaternion rotation, out Vector3 hit)
        {
            // Unity reports pitch in [0, 360), so a value below 180 means level or looking down
            // and uses the floor; otherwise the ceiling is used.
            var planeCenter = rotation.eulerAngles.x < 180f
                ? _coordinates.Floor(position)
                : _coordinates.Ceil(position);
            var pointA = planeCenter + Vector3.forward;
            var pointB = planeCenter + Vector3.right;
            var ray = _camera.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f));
            // The cross product of forward and right is world up, so the plane is y =
            // planeCenter.y.
            var normal = Vector3.Normalize(Vector3.Cross(pointA - planeCenter, pointB - planeCenter));
            
            if (Raycast(normal, -Vector3.Dot(normal, planeCenter), ray, out var enter))
            {
                hit = ray.GetPoint(enter);
                return true;
            }

            hit = default;
            return false;
        }

        private bool Raycast(Vector3 normal, float distance, Ray ray, out float enter)
        {
            var vdot = Vector3.Dot(ray.direction, normal);
            var ndot = -Vector3.Dot(ray.origin, normal) - distance;

            if (Mathf.Approximately(vdot, 0.0f))
            {
                enter = 0.0f;
                return false;
            }

            // For example, a plane at y 2 and a ray from y 3.5 with direction y -0.5 give -1.5 /
            // -0.5 = 3; parallel rays and hits behind the origin return false.
            enter = ndot / vdot;
            return enter > 0f;
        }
    }
}
