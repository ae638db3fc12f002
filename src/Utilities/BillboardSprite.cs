/*
 * Turns the object once in Start to face along the vector toward the main camera, with any frozen
 * axes zeroed. LateUpdate then reapplies that stored world rotation each frame. The direction is
 * not recomputed, so later camera movement is not followed.
 */
using UnityEngine;

namespace Game.Utilities
{
    public class BillboardSprite : MonoBehaviour
    {
        [SerializeField] private bool freezeXAxis = false;
        [SerializeField] private bool freezeYAxis = false;
        [SerializeField] private bool freezeZAxis = false;

        private Camera mainCamera;
        private Transform cameraTransform;
        private Vector3 directionToCamera;

        private void Start()
        {
            mainCamera = Camera.main;
            if (mainCamera != null)
            {
                cameraTransform = mainCamera.transform;
            }

            // Without a main camera the direction stays zero and LateUpdate keeps the rotation.
            if (cameraTransform == null)
            {
                return;
            }

            // Example: with the camera at (0, 10, -10), the object at the origin and freezeYAxis
            // on, the direction becomes (0, 0, -10), so the object turns level toward -Z.
            Vector3 initialDirection = cameraTransform.position - transform.position;

            if (freezeXAxis)
            {
                initialDirection.x = 0f;
            }
            if (freezeYAxis)
            {
                initialDirection.y = 0f;
            }
            if (freezeZAxis)
            {
                initialDirection.z = 0f;
            }

            // Skips LookRotation with a zero vector, for example when all three axes are frozen,
            // and leaves the rotation untouched.
            if (initialDirection != Vector3.zero)
            {
                directionToCamera = initialDirection;
                transform.rotation = Quaternion.LookRotation(initialDirection);
            }
        }

        private void LateUpdate()
        {
            if (directionToCamera != Vector3.zero)
            {
                transform.rotation = Quaternion.LookRotation(directionToCamera);
            }
        }
    }
}
