// Stands in for Unity's maths: Vector2/3, Quaternion, Mathf, Color, Rect, Bounds, Ray, Random, AnimationCurve, Gradient.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2 : IEquatable<Vector2>
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 up => new Vector2(0, 1);
        public float magnitude => Mathf.Sqrt(x * x + y * y);
        public float sqrMagnitude => x * x + y * y;
        public Vector2 normalized { get { var m = magnitude; return m > 1e-5f ? this / m : zero; } }
        public void Set(float x, float y) { this.x = x; this.y = y; }
        public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
        public static float Angle(Vector2 from, Vector2 to) => Vector3.Angle(from, to);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator *(float d, Vector2 a) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        public static bool operator ==(Vector2 a, Vector2 b) => (a - b).sqrMagnitude < 9.99999944E-11f;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public bool Equals(Vector2 o) => x.Equals(o.x) && y.Equals(o.y);
        public override bool Equals(object o) => o is Vector2 v && Equals(v);
        /// <summary>
        /// HashCode.Combine is seeded per process, so these hashes differ from Unity's and also
        /// between runs.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(x, y);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
    }

    [Serializable]
    public struct Vector3 : IEquatable<Vector3>
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) { this.x = x; this.y = y; z = 0; }
        /// <summary>
        /// Any index other than 0 or 1 gives z, and there is no setter. Unity throws for an index
        /// outside 0 to 2 and lets components be set this way.
        /// </summary>
        public float this[int i] => i == 0 ? x : i == 1 ? y : z;
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 left => new Vector3(-1, 0, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public float magnitude => Mathf.Sqrt(x * x + y * y + z * z);
        public float sqrMagnitude => x * x + y * y + z * z;
        public Vector3 normalized => Normalize(this);
        public void Set(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 Normalize(Vector3 v) { var m = v.magnitude; return m > 1e-5f ? v / m : zero; }
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static float Angle(Vector3 from, Vector3 to)
        {
            var d = Mathf.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
            return d < 1e-15f ? 0 : (float)Math.Acos(Mathf.Clamp(Dot(from, to) / d, -1, 1)) * Mathf.Rad2Deg;
        }
        public static Vector3 MoveTowards(Vector3 a, Vector3 b, float d)
        {
            var v = b - a;
            var m = v.magnitude;
            return m <= d || m == 0 ? b : a + v / m * d;
        }
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static Vector3 Min(Vector3 a, Vector3 b) => new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z));
        public static Vector3 Max(Vector3 a, Vector3 b) => new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z));
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 9.99999944E-11f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public bool Equals(Vector3 o) => x.Equals(o.x) && y.Equals(o.y) && z.Equals(o.z);
        public override bool Equals(object o) => o is Vector3 v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            axis = axis.normalized;
            var h = angle * Mathf.Deg2Rad * .5f;
            var s = Mathf.Sin(h);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, Mathf.Cos(h));
        }
        // Unity's order: z, then x, then y
        public static Quaternion Euler(float x, float y, float z) =>
            AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
        public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);

        public Vector3 eulerAngles
        {
            get
            {
                float m12 = 2 * (y * z - w * x), m02 = 2 * (x * z + w * y), m22 = 1 - 2 * (x * x + y * y);
                float m10 = 2 * (x * y + w * z), m11 = 1 - 2 * (x * x + z * z);
                float ex, ey, ez = 0;
                if (Mathf.Abs(m12) < 0.99999f)
                {
                    ex = (float)Math.Asin(-m12);
                    ey = (float)Math.Atan2(m02, m22);
                    ez = (float)Math.Atan2(m10, m11);
                }
                else
                {
                    ex = -Mathf.Sign(m12) * Mathf.PI / 2;
                    ey = (float)Math.Atan2(-2 * (x * z - w * y), 1 - 2 * (y * y + z * z));
                }
                return new Vector3(Wrap(ex * Mathf.Rad2Deg), Wrap(ey * Mathf.Rad2Deg), Wrap(ez * Mathf.Rad2Deg));
            }
        }
        static float Wrap(float a) { a %= 360; if (a < 0) a += 360; return a >= 360 ? 0 : a; }

        Quaternion Normalized()
        {
            var m = Mathf.Sqrt(x * x + y * y + z * z + w * w);
            return m < 1e-6f ? identity : new Quaternion(x / m, y / m, z / m, w / m);
        }
        static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
        public static Quaternion LookRotation(Vector3 forward, Vector3 up)
        {
            var f = forward.normalized;
            if (f == Vector3.zero) return identity;
            var r = Vector3.Cross(up, f);
            if (r.sqrMagnitude < 1e-10f) r = Vector3.Cross(Mathf.Abs(f.x) < .9f ? Vector3.right : Vector3.forward, f);
            r = r.normalized;
            var u = Vector3.Cross(f, r);
            // the rotation matrix with columns r, u, f
            float tr = r.x + u.y + f.z, s;
            if (tr > 0) { s = Mathf.Sqrt(tr + 1) * 2; return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, .25f * s).Normalized(); }
            if (r.x > u.y && r.x > f.z) { s = Mathf.Sqrt(1 + r.x - u.y - f.z) * 2; return new Quaternion(.25f * s, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s).Normalized(); }
            if (u.y > f.z) { s = Mathf.Sqrt(1 + u.y - r.x - f.z) * 2; return new Quaternion((u.x + r.y) / s, .25f * s, (f.y + u.z) / s, (f.x - r.z) / s).Normalized(); }
            s = Mathf.Sqrt(1 + f.z - r.x - u.y) * 2;
            return new Quaternion((f.x + r.z) / s, (f.y + u.z) / s, .25f * s, (r.y - u.x) / s).Normalized();
        }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            if (Dot(a, b) < 0) b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            return new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t).Normalized();
        }
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => SlerpUnclamped(a, b, Mathf.Clamp01(t));
        static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            var d = Dot(a, b);
            if (d < 0) { b = new Quaternion(-b.x, -b.y, -b.z, -b.w); d = -d; }
            if (d > 0.9995f) return Lerp(a, b, t);
            var th = (float)Math.Acos(d);
            float sa = Mathf.Sin((1 - t) * th) / Mathf.Sin(th), sb = Mathf.Sin(t * th) / Mathf.Sin(th);
            return new Quaternion(a.x * sa + b.x * sb, a.y * sa + b.y * sb, a.z * sa + b.z * sb, a.w * sa + b.w * sb).Normalized();
        }
        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
        {
            var d = Mathf.Min(Mathf.Abs(Dot(from, to)), 1);
            var angle = d > 0.999999f ? 0 : (float)Math.Acos(d) * 2 * Mathf.Rad2Deg;
            return angle == 0 ? to : SlerpUnclamped(from, to, Mathf.Min(1, maxDegreesDelta / angle));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var u = new Vector3(q.x, q.y, q.z);
            var t = 2 * Vector3.Cross(u, v);
            return v + q.w * t + Vector3.Cross(u, t);
        }
        public static bool operator ==(Quaternion a, Quaternion b) => Dot(a, b) > 0.999999f;
        public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);
        public bool Equals(Quaternion o) => x.Equals(o.x) && y.Equals(o.y) && z.Equals(o.z) && w.Equals(o.w);
        public override bool Equals(object o) => o is Quaternion q && Equals(q);
        public override int GetHashCode() => HashCode.Combine(x, y, z, w);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
    }

    public struct Mathf
    {
        public const float PI = (float)Math.PI, Deg2Rad = PI / 180f, Rad2Deg = 180f / PI, Infinity = float.PositiveInfinity;
        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int f) => Math.Abs(f);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Log(float f) => (float)Math.Log(f);
        public static float Log10(float f) => (float)Math.Log10(f);
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        public static float Sign(float f) => f >= 0 ? 1 : -1;
        public static float Round(float f) => (float)Math.Round(f);
        public static float Floor(float f) => (float)Math.Floor(f);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => Clamp(v, 0, 1);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float MoveTowards(float a, float b, float d) => Abs(b - a) <= d ? b : a + Sign(b - a) * d;
        public static float MoveTowardsAngle(float a, float b, float d)
        {
            var delta = b - a - Floor((b - a) / 360) * 360;
            if (delta > 180) delta -= 360;
            return -d < delta && delta < d ? b : MoveTowards(a, a + delta, d);
        }
        public static bool Approximately(float a, float b) => Abs(b - a) < Max(1E-06f * Max(Abs(a), Abs(b)), float.Epsilon * 8f);
    }

    [Serializable]
    public struct Color : IEquatable<Color>
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1) { }
        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
        public static Color blue => new Color(0, 0, 1);
        public static Color white => new Color(1, 1, 1);
        public static Color black => new Color(0, 0, 0);
        public static Color yellow => new Color(1, 0.921568632f, 0.0156862754f);
        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
        /// <summary>
        /// This compares each channel exactly. Unity's Color == counts two colors as equal when
        /// their squared difference, taken as a Vector4, is below 1e-10.
        /// </summary>
        public static bool operator ==(Color a, Color b) => a.Equals(b);
        public static bool operator !=(Color a, Color b) => !a.Equals(b);
        public bool Equals(Color o) => r.Equals(o.r) && g.Equals(o.g) && b.Equals(o.b) && a.Equals(o.a);
        public override bool Equals(object o) => o is Color c && Equals(c);
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    [Serializable]
    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public Vector2 size => new Vector2(width, height);
    }

    [Serializable]
    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * .5f; }
        public Vector3 size => extents * 2;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        void SetMinMax(Vector3 min, Vector3 max) { extents = (max - min) * .5f; center = min + extents; }
        public void Encapsulate(Vector3 p) => SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p));
        public void Expand(float amount) => extents += Vector3.one * amount * .5f;
        public bool Contains(Vector3 p) => p == ClosestPoint(p);
        public bool Intersects(Bounds b) => min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
        public Vector3 ClosestPoint(Vector3 p) => Vector3.Max(min, Vector3.Min(max, p));
        public float SqrDistance(Vector3 p) => (ClosestPoint(p) - p).sqrMagnitude;
        public bool IntersectRay(Ray ray, out float distance)
        {
            float tmin = 0, tmax = float.PositiveInfinity;
            distance = 0;
            for (var i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i], lo = min[i], hi = max[i];
                if (Mathf.Abs(d) < 1e-12f) { if (o < lo || o > hi) return false; continue; }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) (t1, t2) = (t2, t1);
                tmin = Mathf.Max(tmin, t1);
                tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            distance = tmin;
            return true;
        }
    }

    public struct Ray
    {
        public Vector3 origin { get; set; }
        /// <summary>
        /// This is read-only here, while Unity's Ray also lets direction be set, normalizing it.
        /// </summary>
        public Vector3 direction { get; }
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public static class Random
    {
        static System.Random _r = new System.Random();
        /// <summary>
        /// Numbers come from System.Random, so a given seed yields a different sequence than
        /// Unity's generator.
        /// </summary>
        public static void InitState(int seed) => _r = new System.Random(seed);
        /// <summary>
        /// This is never 1 here, since NextDouble stays below 1, whereas Unity's value can be 1.
        /// </summary>
        public static float value => (float)_r.NextDouble();
        public static int Range(int min, int max) => min >= max ? min : _r.Next(min, max);
        /// <summary>
        /// The float result never reaches max here, while Unity's float Range includes max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)_r.NextDouble() * (max - min);
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) : this(time, value, 0, 0) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Curve;
        public AnimationCurve() : this(new Keyframe[0]) { }
        /// <summary>
        /// The curve keeps the caller's array itself, so later changes to that array change the
        /// curve, whereas Unity copies the keys.
        /// </summary>
        public AnimationCurve(params Keyframe[] keys) { m_Curve = keys; }
        public Keyframe[] keys { get => (Keyframe[])m_Curve.Clone(); set => m_Curve = (Keyframe[])value.Clone(); }

        /// Hermite between the keys around t, clamped to the first and last key.
        public float Evaluate(float t)
        {
            var k = m_Curve;
            if (k == null || k.Length == 0) return 0;
            if (t <= k[0].time) return k[0].value;
            if (t >= k[k.Length - 1].time) return k[k.Length - 1].value;
            var i = 1;
            while (k[i].time < t) i++;
            Keyframe a = k[i - 1], b = k[i];
            float dt = b.time - a.time, s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent
                   + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
        }
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha, time;
    }

    [Serializable]
    public class Gradient
    {
        /// <summary>
        /// These are public arrays, so editing an element changes the gradient, whereas Unity's
        /// colorKeys and alphaKeys return copies.
        /// </summary>
        public GradientColorKey[] colorKeys = { new GradientColorKey { color = Color.white }, new GradientColorKey { color = Color.white, time = 1 } };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey { alpha = 1 }, new GradientAlphaKey { alpha = 1, time = 1 } };

        /// Blends the keys around t (keys in time order).
        public Color Evaluate(float t)
        {
            var c = Color.white;
            for (var i = 0; i < colorKeys.Length; i++)
                if (i == 0 || t >= colorKeys[i - 1].time)
                    c = i == 0 || t >= colorKeys[i].time ? colorKeys[i].color
                        : Color.Lerp(colorKeys[i - 1].color, colorKeys[i].color, (t - colorKeys[i - 1].time) / (colorKeys[i].time - colorKeys[i - 1].time));
            c.a = 1;
            for (var i = 0; i < alphaKeys.Length; i++)
                if (i == 0 || t >= alphaKeys[i - 1].time)
                    c.a = i == 0 || t >= alphaKeys[i].time ? alphaKeys[i].alpha
                        : Mathf.Lerp(alphaKeys[i - 1].alpha, alphaKeys[i].alpha, (t - alphaKeys[i - 1].time) / (alphaKeys[i].time - alphaKeys[i - 1].time));
            return c;
        }
    }
}
