// Stand-in for Unity's Plane: a plane given by a normal and a distance, with ray casting.
namespace UnityEngine
{
    /// <summary>Infinite plane: points p with Dot(normal, p) + distance == 0.</summary>
    public struct Plane
    {
        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            normal = inNormal.normalized;
            distance = -Vector3.Dot(normal, inPoint);
        }

        public Vector3 normal { get; }
        public float distance { get; }

        /// <summary>Distance along the ray to the plane; false when parallel or behind the origin.</summary>
        public bool Raycast(Ray ray, out float enter)
        {
            float along = Vector3.Dot(ray.direction, normal);
            float toPlane = -Vector3.Dot(ray.origin, normal) - distance;
            if (Mathf.Approximately(along, 0f))
            {
                enter = 0f;
                return false;
            }
            enter = toPlane / along;
            return enter > 0f;
        }
    }
}
