// Stand-in for Unity's Rigidbody and ForceMode: a body moved by its velocity and gravity each physics step.
namespace UnityEngine
{
    /// <summary>How AddForce applies its force (only the mode the game uses).</summary>
    public enum ForceMode
    {
        VelocityChange = 2
    }

    /// <summary>A body that each step moves by its velocity, falls when useGravity and lands on solid colliders.</summary>
    public class Rigidbody : Component
    {
        public bool useGravity = true;
        public bool isKinematic;

        public Vector3 linearVelocity { get; set; }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            // VelocityChange: the force is added to the velocity as is, mass ignored.
            if (!isKinematic)
            {
                linearVelocity += force;
            }
        }

        internal void Step(float deltaTime)
        {
            if (isKinematic || !gameObject.activeInHierarchy)
            {
                return;
            }
            if (useGravity)
            {
                linearVelocity += Physics.gravity * deltaTime;
            }
            Vector3 move = linearVelocity * deltaTime, v = linearVelocity;
            transform.position += move;
            if (Physics.Land(transform, null, move) && v.y < 0f)
            {
                v.y = 0f;
                linearVelocity = v;
            }
        }
    }
}
