// Stand-in for Unity's Vector2: a 2D vector with Unity's operators and approximate equality.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>2D vector (x, y) as in Unity.</summary>
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0f, 0f);
        public static Vector2 down => new Vector2(0f, -1f);

        public float sqrMagnitude => x * x + y * y;
        public float magnitude => (float)Math.Sqrt(sqrMagnitude);

        /// <summary>Unit vector, or zero when the magnitude is not above 1e-5.</summary>
        public Vector2 normalized
        {
            get
            {
                float m = magnitude;
                return m > 1e-5f ? new Vector2(x / m, y / m) : zero;
            }
        }

        /// <summary>
        /// Only vector times float is defined here; Unity also defines float times vector, and
        /// vector addition and subtraction.
        /// </summary>
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static bool operator ==(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y).sqrMagnitude < 1e-10f;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public override bool Equals(object obj) => obj is Vector2 v && x.Equals(v.x) && y.Equals(v.y);
        /// <summary>
        /// Unity hashes as x.GetHashCode() ^ (y.GetHashCode() &lt;&lt; 2); this stub's values
        /// differ.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(x, y);

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
        }
    }
}
