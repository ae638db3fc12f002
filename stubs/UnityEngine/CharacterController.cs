// Stand-in for Unity's CharacterController: a Y-axis capsule collider moved by Move, landing on solid colliders.
namespace UnityEngine
{
    /// <summary>A capsule collider (center, radius, height) that moves by Move and knows whether it is grounded.</summary>
    public class CharacterController : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;

        public bool isGrounded { get; private set; }

        public void Move(Vector3 motion)
        {
            transform.position += motion;
            isGrounded = Physics.Land(transform, this, motion);
        }

        internal override void Shape(out Vector3 lo, out Vector3 hi, out float r)
        {
            Vector3 c = World(center, out Vector3 s);
            r = radius * System.MathF.Max(s.x, s.z);
            float h = System.MathF.Max(0f, height * s.y * 0.5f - r);
            lo = new Vector3(c.x, c.y - h, c.z);
            hi = new Vector3(c.x, c.y + h, c.z);
        }
    }
}
