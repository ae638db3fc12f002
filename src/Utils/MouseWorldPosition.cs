using UnityEngine;

namespace Game.Utils
{
    /// <summary>
    /// Utility class for converting mouse screen position to world position on a horizontal plane
    /// </summary>
    public class MouseWorldPosition
    {
        private readonly Camera camera;
        private readonly LayerMask groundLayerMask;
        private readonly float groundPlaneY;
        
        /// <summary>
        /// Default plane height of zero matches a ground plane at world origin when no collider is
        /// hit.
        /// </summary>
        public MouseWorldPosition(Camera camera, LayerMask groundLayerMask, float groundPlaneY = 0f)
        {
            this.camera = camera;
            this.groundLayerMask = groundLayerMask;
            this.groundPlaneY = groundPlaneY;
        }
        
        /// <summary>
        /// Gets the world position of the mouse on the horizontal ground plane
        /// </summary>
        /// <param name="screenPosition">Mouse screen position</param>
        /// <param name="worldPosition">Output world position</param>
        /// <returns>True if raycast hit something or plane intersection found</returns>
        public bool GetWorldPosition(Vector2 screenPosition, out Vector3 worldPosition)
        {
            Ray ray = camera.ScreenPointToRay(screenPosition);
            
            // First try to hit ground layer
            if (Physics.Raycast(ray, out RaycastHit hit, 1000f, groundLayerMask))
            {
                worldPosition = hit.point;
                return true;
            }
            
            // If no ground hit, use plane intersection
            Plane groundPlane = new Plane(Vector3.up, new Vector3(0, groundPlaneY, 0));
            // Fails when the ray is parallel to the plane or points away from it, such as a cursor
            // above the horizon.
            if (groundPlane.Raycast(ray, out float distance))
            {
                worldPosition = ray.GetPoint(distance);
                return true;
            }
            
            worldPosition = Vector3.zero;
            return false;
        }
        
        /// <summary>
        /// Gets the direction from a given position to the mouse world position
        /// </summary>
        public Vector3 GetDirectionFromPosition(Vector3 origin, Vector2 screenPosition)
        {
            if (GetWorldPosition(screenPosition, out Vector3 targetPosition))
            {
                // Flattened before normalizing, so the result has unit length.
                Vector3 direction = targetPosition - origin;
                direction.y = 0; // Keep on horizontal plane
                return direction.normalized;
            }
            
            // Fallback to camera forward if no valid position
            return camera.transform.forward;
        }
    }
}
