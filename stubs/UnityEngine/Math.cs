// Stand-in for the Unity engine (not Unity's code): Vector3, Vector2, Quaternion, Mathf and Color,
// with Unity's left-handed axes (forward is +z, up is +y) and its Z-X-Y order of Euler angles.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Vector3, this one has no == operator; in Unity that operator compares two
    /// vectors approximately.
    /// </summary>
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

        public float sqrMagnitude { get { return x * x + y * y + z * z; } }
        public float magnitude { get { return (float)Math.Sqrt(sqrMagnitude); } }

        public Vector3 normalized
        {
            get
            {
                float length = magnitude;
                return length > 1e-5f ? this / length : zero;
            }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return a * d; }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

        public static float Dot(Vector3 a, Vector3 b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z;
        }

        /// <summary>
        /// This is internal here, while Unity's Vector3.Cross is public.
        /// </summary>
        internal static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        // In degrees.
        public static float Angle(Vector3 from, Vector3 to)
        {
            if (from.sqrMagnitude < 1e-10f || to.sqrMagnitude < 1e-10f)
            {
                return 0;
            }
            return (float)Math.Acos(Mathf.Clamp(Dot(from.normalized, to.normalized), -1, 1)) * Mathf.Rad2Deg;
        }

        // Turns current toward target by at most maxRadiansDelta, its length moving toward the
        // target's by at most maxMagnitudeDelta.
        public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
        {
            float fromLength = current.magnitude;
            float toLength = target.magnitude;
            if (fromLength < 1e-5f || toLength < 1e-5f)
            {
                return target;
            }
            Vector3 from = current / fromLength;
            Vector3 to = target / toLength;
            float length = Mathf.MoveTowards(fromLength, toLength, maxMagnitudeDelta);
            float angle = Angle(from, to) * Mathf.Deg2Rad;
            if (angle <= maxRadiansDelta)
            {
                return to * length;
            }
            Vector3 axis = Cross(from, to);
            if (axis.sqrMagnitude < 1e-10f)
            {
                axis = Cross(from, Math.Abs(from.x) < 0.9f ? new Vector3(1, 0, 0) : up);
            }
            axis = axis.normalized;
            return (from * Mathf.Cos(maxRadiansDelta) + Cross(axis, from) * Mathf.Sin(maxRadiansDelta)) * length;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        // a * b turns by b first, then by a.
        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var u = new Vector3(q.x, q.y, q.z);
            return 2f * Vector3.Dot(u, v) * u + (q.w * q.w - Vector3.Dot(u, u)) * v + 2f * q.w * Vector3.Cross(u, v);
        }

        // Turns by z about the forward axis, then by x about the right axis, then by y about up.
        public static Quaternion Euler(float x, float y, float z)
        {
            return Axis(y, 0, 1, 0) * Axis(x, 1, 0, 0) * Axis(z, 0, 0, 1);
        }

        /// <summary>
        /// A zero vector gives the identity here, as in Unity, but without the message Unity logs
        /// for it.
        /// </summary>
        public static Quaternion LookRotation(Vector3 forward)
        {
            Vector3 f = forward.normalized;
            return Euler(-(float)Math.Asin(Mathf.Clamp(f.y, -1, 1)) * Mathf.Rad2Deg, (float)Math.Atan2(f.x, f.z) * Mathf.Rad2Deg, 0);
        }

        /// <summary>
        /// This is the conjugate, which inverts only a quaternion of unit length; Unity offers this
        /// as the public static Quaternion.Inverse.
        /// </summary>
        internal Quaternion Inverse()
        {
            return new Quaternion(-x, -y, -z, w);
        }

        // The angles of Euler, each in [0, 360).
        internal Vector3 ToEuler()
        {
            float m12 = 2 * (y * z - x * w);
            float ex = (float)Math.Asin(Mathf.Clamp(-m12, -1, 1));
            float ey, ez = 0;
            if (Math.Abs(m12) < 0.9999f)
            {
                ey = (float)Math.Atan2(2 * (x * z + y * w), 1 - 2 * (x * x + y * y));
                ez = (float)Math.Atan2(2 * (x * y + z * w), 1 - 2 * (x * x + z * z));
            }
            else
            {
                ey = (float)Math.Atan2(-2 * (x * z - y * w), 1 - 2 * (y * y + z * z));
            }
            return new Vector3(Degrees(ex), Degrees(ey), Degrees(ez));
        }

        private static float Degrees(float radians)
        {
            float degrees = radians * Mathf.Rad2Deg % 360f;
            return degrees < 0 ? degrees + 360f : degrees;
        }

        private static Quaternion Axis(float degrees, float ax, float ay, float az)
        {
            float half = degrees * Mathf.Deg2Rad * 0.5f;
            float s = Mathf.Sin(half);
            return new Quaternion(ax * s, ay * s, az * s, Mathf.Cos(half));
        }
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180.0);
        public const float Rad2Deg = (float)(180.0 / Math.PI);

        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Max(float a, float b) { return Math.Max(a, b); }

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static float MoveTowards(float current, float target, float maxDelta)
        {
            if (Math.Abs(target - current) <= maxDelta)
            {
                return target;
            }
            return current + Math.Sign(target - current) * maxDelta;
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color green { get { return new Color(0, 1, 0, 1); } }
        public static Color red { get { return new Color(1, 0, 0, 1); } }
        public static Color yellow { get { return new Color(1, 0.92f, 0.016f, 1); } }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }
}
