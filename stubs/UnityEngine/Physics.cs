// Stands in for Unity's physics, plainly: colliders as world bounds, ray/sphere casts, overlaps, trigger messages, CharacterController.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    [Serializable]
    public struct LayerMask
    {
        int m_Mask;
        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int i) => new LayerMask { m_Mask = i };

        // Unity's built-in layers plus the ones the game asks for.
        static readonly string[] _names =
            { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Foundation", "Station", "Enemy", "Marker" };
        public static int NameToLayer(string name) => name == "" ? -1 : Array.IndexOf(_names, name);
        public static int GetMask(params string[] names)
        {
            var m = 0;
            foreach (var n in names) { var i = NameToLayer(n); if (i >= 0) m |= 1 << i; }
            return m;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        /// <summary>
        /// Always the collider's transform here; Unity gives the attached Rigidbody's transform
        /// when there is one.
        /// </summary>
        public Transform transform => collider?.transform;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        internal virtual Bounds Local => new Bounds(Vector3.zero, Vector3.one);
        /// World axis-aligned box around the collider.
        public virtual Bounds bounds
        {
            get
            {
                var l = Local;
                var b = new Bounds(transform.TransformPoint(l.center), Vector3.zero);
                for (var i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(l.center + Vector3.Scale(l.extents,
                        new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
                return b;
            }
        }
        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);
        internal bool Live => Alive(this) && enabled && gameObject._inScene && gameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override Bounds Local => new Bounds(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = .5f;
        internal override Bounds Local => new Bounds(center, Vector3.one * radius * 2);
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = .5f, height = 2;
        public int direction = 1;
        internal override Bounds Local
        {
            get
            {
                float d = radius * 2, l = Mathf.Max(height, d);
                return new Bounds(center, new Vector3(direction == 0 ? l : d, direction == 1 ? l : d, direction == 2 ? l : d));
            }
        }
    }

    /// <summary>
    /// No mesh is used here: its bounds are the base unit box around its object, where Unity's
    /// follow its mesh.
    /// </summary>
    public class MeshCollider : Collider
    {
    }

    public class CharacterController : CapsuleCollider
    {
        public float stepOffset = .3f;
        public Vector3 velocity { get; private set; }
        /// The controller's capsule stays upright however its object turns.
        public override Bounds bounds => new Bounds(transform.position + center, Local.size);

        /// Moves by `motion`: a sideways move stops at the side of a solid collider higher than a step (sliding along it),
        /// a downward move on the top of a solid collider below. Controllers pass each other: the game's shark bites
        /// a swimmer from closer than two capsules would meet.
        public CollisionFlags Move(Vector3 motion)
        {
            var start = transform.position;
            var flags = CollisionFlags.None;
            bool Other(Collider c) => !(c is CharacterController) && !c.transform.IsChildOf(transform);
            var box = bounds;
            var solid = Physics.Colliders(Physics.AllLayers, QueryTriggerInteraction.Ignore).Where(Other)
                .Select(c => c.bounds).Where(b => b.max.y > box.min.y + stepOffset && b.min.y < box.max.y).ToArray();
            motion.x = Side(box, solid, 0, motion.x);
            box.center.x += motion.x;
            motion.z = Side(box, solid, 2, motion.z);
            if (motion.y < 0)
            {
                var foot = bounds.center - new Vector3(0, bounds.extents.y, 0) + new Vector3(motion.x, 0, motion.z);
                var hits = Physics.RaycastAll(new Ray(foot + Vector3.up * stepOffset, Vector3.down), stepOffset - motion.y, Physics.AllLayers, QueryTriggerInteraction.Ignore)
                    .Where(h => Other(h.collider)).OrderBy(h => h.distance).ToArray();
                if (hits.Length > 0)
                {
                    motion.y = stepOffset - hits[0].distance;
                    flags |= CollisionFlags.Below;
                }
            }
            transform.position = start + motion;
            velocity = Time.deltaTime > 0 ? motion / Time.deltaTime : Vector3.zero;
            // Only Below is ever set here, unlike Unity, which also reports Sides and Above; there
            // is no slope limit or skin width either.
            return flags;
        }

        // how far the box goes along axis i (0 x, 2 z) before the near side of a solid box in its way stops it
        static float Side(Bounds box, Bounds[] solid, int i, float move)
        {
            const float skin = .001f;
            var j = 2 - i;
            foreach (var b in solid)
            {
                if (box.max[j] <= b.min[j] + skin || box.min[j] >= b.max[j] - skin) continue; // beside it, not in the way
                if (move > 0 && box.max[i] <= b.min[i] + skin) move = Mathf.Min(move, Mathf.Max(0, b.min[i] - box.max[i]));
                if (move < 0 && box.min[i] >= b.max[i] - skin) move = Mathf.Max(move, Mathf.Min(0, b.max[i] - box.min[i]));
            }
            return move;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2), AllLayers = ~0; // all but "Ignore Raycast"

        internal static IEnumerable<Collider> Colliders(int mask, QueryTriggerInteraction q)
        {
            var triggers = q != QueryTriggerInteraction.Ignore;
            foreach (var go in EngineLoop._objects.ToArray())
            {
                if (!Object.Alive(go) || !go.activeInHierarchy || (mask & (1 << go.layer)) == 0) continue;
                foreach (var c in go._components.ToArray())
                    if (c is Collider col && col.Live && (triggers || !col.isTrigger)) yield return col;
            }
        }

        static bool Cast(Ray ray, float radius, Collider c, float max, out RaycastHit hit)
        {
            hit = default;
            var b = c.bounds;
            // Shapes are boxes here: a cast tests the collider's world box grown by the radius on
            // each side, so it can hit where Unity's true shape and swept sphere would miss, and
            // the normal is that box's face normal.
            b.Expand(radius * 2);
            if (b.Contains(ray.origin) || !b.IntersectRay(ray, out var d) || d > max) return false;
            var center = ray.GetPoint(d);
            var point = c.bounds.ClosestPoint(center);
            var n = center - b.center;
            var e = b.extents;
            float ax = Mathf.Abs(n.x / e.x), ay = Mathf.Abs(n.y / e.y), az = Mathf.Abs(n.z / e.z);
            var normal = ax >= ay && ax >= az ? new Vector3(Mathf.Sign(n.x), 0, 0) : ay >= az ? new Vector3(0, Mathf.Sign(n.y), 0) : new Vector3(0, 0, Mathf.Sign(n.z));
            hit = new RaycastHit { collider = c, distance = d, point = point, normal = normal };
            return true;
        }

        static RaycastHit[] CastAll(Ray ray, float radius, float max, int mask, QueryTriggerInteraction q)
        {
            var list = new List<RaycastHit>();
            foreach (var c in Colliders(mask, q)) if (Cast(ray, radius, c, max, out var h)) list.Add(h);
            return list.OrderBy(h => h.distance).ToArray();
        }

        static bool First(RaycastHit[] hits, out RaycastHit hit)
        {
            hit = hits.FirstOrDefault();
            return hits.Length > 0;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) =>
            First(CastAll(ray, 0, maxDistance, layerMask, q), out hitInfo);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, q);
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) =>
            CastAll(ray, 0, maxDistance, layerMask, q);
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) =>
            First(CastAll(ray, radius, maxDistance, layerMask, q), out hitInfo);
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) =>
            SphereCast(new Ray(origin, direction), radius, out hitInfo, maxDistance, layerMask, q);
        /// <summary>
        /// Also box-based: a collider counts when its world box comes within the radius, even where
        /// Unity's shape test would leave it out.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) =>
            Colliders(layerMask, q).Where(c => c.bounds.SqrDistance(position) <= radius * radius).ToArray();

        // trigger pairs overlapping at the last check
        static HashSet<(Collider, Collider)> _pairs = new HashSet<(Collider, Collider)>();

        internal static void Triggers()
        {
            var all = Colliders(AllLayers, QueryTriggerInteraction.Collide).ToArray();
            var bounds = all.Select(c => c.bounds).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (var i = 0; i < all.Length; i++)
                for (var j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    // Unlike Unity, no Rigidbody is needed on either collider for trigger
                    // messages, and OnTriggerStay is never sent here.
                    if (!a.isTrigger && !b.isTrigger || a.gameObject == b.gameObject || !bounds[i].Intersects(bounds[j])) continue;
                    now.Add(a._id < b._id ? (a, b) : (b, a));
                }
            foreach (var p in now) if (!_pairs.Contains(p)) Send(p, "OnTriggerEnter");
            foreach (var p in _pairs) if (!now.Contains(p) && p.Item1.Live && p.Item2.Live) Send(p, "OnTriggerExit");
            _pairs = now;
        }

        static void Send((Collider a, Collider b) p, string message)
        {
            foreach (var m in p.a.gameObject.GetComponents<MonoBehaviour>()) if (m._awoken && Object.Alive(p.b)) Messages.Send(m, message, p.b);
            foreach (var m in p.b.gameObject.GetComponents<MonoBehaviour>()) if (m._awoken && Object.Alive(p.a)) Messages.Send(m, message, p.a);
        }

        internal static void ResetAll() => _pairs.Clear();
    }
}
