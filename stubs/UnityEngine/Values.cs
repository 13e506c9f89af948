// A plain stand-in for the Unity engine, not the engine itself: its value types, with only the
// members that the game's scripts and the example call.
using System;

namespace UnityEngine
{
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

        public static Vector3 zero
        {
            get { return new Vector3(0, 0, 0); }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        // Nearly equal points are equal, as in the engine
        public static bool operator ==(Vector3 a, Vector3 b)
        {
            return Distance(a, b) < 1e-5F;
        }

        public static bool operator !=(Vector3 a, Vector3 b)
        {
            return !(a == b);
        }

        public static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }

        // t is clamped to 0..1
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = t < 0 ? 0 : (t > 1 ? 1 : t);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }
    }

    // Holds just the angle about z; a positive angle turns counter-clockwise
    public struct Quaternion
    {
        private float z_angle;

        public static Quaternion identity
        {
            get { return new Quaternion(); }
        }

        public Vector3 eulerAngles
        {
            get { return new Vector3(0, 0, (z_angle % 360 + 360) % 360); }
        }

        /// <summary>
        /// Only z is kept and x and y are ignored, unlike Unity, where Euler turns about all three
        /// axes.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            Quaternion q = new Quaternion();
            q.z_angle = z;
            return q;
        }

        public static Quaternion Inverse(Quaternion q)
        {
            return Euler(0, 0, -q.z_angle);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return Euler(0, 0, a.z_angle + b.z_angle);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            double r = q.z_angle * Math.PI / 180;
            float c = (float)Math.Cos(r);
            float s = (float)Math.Sin(r);
            return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
        }

        // Turns from toward to by at most maxDegreesDelta, the shorter way round
        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
        {
            float delta = ((to.z_angle - from.z_angle) % 360 + 540) % 360 - 180;
            if (Math.Abs(delta) <= maxDegreesDelta)
            {
                return to;
            }
            return Euler(0, 0, from.z_angle + Math.Sign(delta) * maxDegreesDelta);
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b) : this(r, g, b, 1)
        {
        }

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white
        {
            get { return new Color(1, 1, 1); }
        }

        /// <summary>
        /// Each channel is compared exactly, unlike Unity, where nearly equal colours also count as
        /// equal.
        /// </summary>
        public static bool operator ==(Color x, Color y)
        {
            return x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
        }

        public static bool operator !=(Color x, Color y)
        {
            return !(x == y);
        }
    }

    public struct Rect
    {
        public float width;
        public float height;

        /// <summary>
        /// The stub drops x and y, unlike Unity's Rect, which keeps its position.
        /// </summary>
        public Rect(float x, float y, float width, float height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;

        public static float Atan(float f)
        {
            return (float)Math.Atan(f);
        }

        public static float Floor(float f)
        {
            return (float)Math.Floor(f);
        }
    }
}
