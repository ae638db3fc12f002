/*
 * Turns the latest pointer screen position into a flat world aim direction and an aim point every
 * frame. The pointer value comes from the input callback or from SetMousePosition and is read only
 * in Update. When the world lookup fails, aiming falls back to the forward axis of aimTransform.
 */
using UnityEngine;
using Game.Utils;
using Zenject;
using UnityEngine.InputSystem;

namespace Game.Player
{
    public class MouseAiming : MonoBehaviour
    {
        [SerializeField] private Transform aimTransform;

        [Inject] private readonly PlayerSettings settings;
        [Inject] private readonly Camera mainCamera;
        [Inject] private readonly MouseWorldPosition mouseWorldPosition;

        private Vector2 mousePosition;
        private Vector3 aimDirection;
        
        public Vector3 AimDirection => aimDirection;
        public Vector3 AimPosition { get; private set; }

        private void Update()
        {
            UpdateAimDirection();
        }

        private void UpdateAimDirection()
        {
            if (mouseWorldPosition.GetWorldPosition(mousePosition, out Vector3 worldPosition))
            {
                AimPosition = worldPosition;
                aimDirection = worldPosition - aimTransform.position;
                // Y is zeroed before normalizing, so the flat direction has unit length.
                aimDirection.y = 0;
                
                // Points closer than 0.1 units on the plane (squared length under 0.01) give no
                // usable direction, so this object's own forward is used; its Y is not zeroed.
                if (aimDirection.sqrMagnitude < 0.01f)
                {
                    aimDirection = transform.forward;
                }
                aimDirection = aimDirection.normalized;
            }
            else
            {
                aimDirection = aimTransform.forward;
                // The fallback aim point sits 10 units ahead of aimTransform.
                AimPosition = aimTransform.position + aimDirection * 10f;
            }
        }

        private void RotateTowardsAim()
        {
            // The guard keeps LookRotation from getting a near-zero vector. The Slerp factor is
            // RotationSpeed times frame time, e.g. 10 × 0.016 = 0.16 of the remaining turn per
            // frame at 60 fps.
            if (aimDirection.sqrMagnitude > 0.01f)
            {
                var targetRotation = Quaternion.LookRotation(aimDirection);
                transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, 
                    settings.RotationSpeed * Time.deltaTime);
            }
        }

        public void OnMousePosition(InputAction.CallbackContext context)
        {
            mousePosition = context.ReadValue<Vector2>();
        }

        public void SetMousePosition(Vector2 position)
        {
            mousePosition = position;
        }
    }
}
