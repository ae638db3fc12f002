/*
 * Spins the object about its local Z axis at rotationSpeed degrees per second, independent of
 * frame rate.
 */
using UnityEngine;

namespace Game.Utils
{
    public class RotateZ : MonoBehaviour
    {
        [SerializeField] private float rotationSpeed = 90f;

        private void Update()
        {
            transform.Rotate(0, 0, rotationSpeed * Time.deltaTime, Space.Self);
        }
    }
}
