// Stand-in for Unity's Collider, SphereCollider and BoxCollider: shapes that Physics tests.
namespace UnityEngine
{
    /// <summary>A shape on its GameObject's layer, solid or a trigger, tested by Physics while enabled.</summary>
    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        // World shape: the axis-aligned box lo..hi grown by r (a box, a point or a Y-axis segment).
        internal abstract void Shape(out Vector3 lo, out Vector3 hi, out float r);

        // World position of a local center, and the absolute scale (product of the local scales).
        internal Vector3 World(Vector3 center, out Vector3 scale)
        {
            float x = 1f, y = 1f, z = 1f;
            for (Transform t = transform; t != null; t = t.parent)
            {
                Vector3 s = t.localScale;
                x *= s.x;
                y *= s.y;
                z *= s.z;
            }
            scale = new Vector3(System.MathF.Abs(x), System.MathF.Abs(y), System.MathF.Abs(z));
            return transform.position + transform.rotation * new Vector3(center.x * x, center.y * y, center.z * z);
        }
    }

    /// <summary>A sphere collider: center and radius, scaled by the largest scale axis.</summary>
    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override void Shape(out Vector3 lo, out Vector3 hi, out float r)
        {
            lo = hi = World(center, out Vector3 s);
            r = radius * System.MathF.Max(s.x, System.MathF.Max(s.y, s.z));
        }
    }

    /// <summary>An axis-aligned box collider: center and size, scaled by the transform.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override void Shape(out Vector3 lo, out Vector3 hi, out float r)
        {
            Vector3 c = World(center, out Vector3 s), h = new Vector3(size.x * s.x, size.y * s.y, size.z * s.z) * 0.5f;
            lo = c - h;
            hi = c + h;
            r = 0f;
        }
    }
}
