/*
 * Keeps the camera at a fixed offset from the injected player. Start snaps it into place, and each
 * LateUpdate then eases it toward the player with SmoothDamp and can turn it to face the player.
 * LateUpdate runs after every Update call, so the camera reads the player's position after
 * Update-driven movement for the frame.
 */
using UnityEngine;
using Zenject;
using Game.Player;

namespace Game.Systems
{
    public class CameraFollow : MonoBehaviour
    {
        [Inject] private PlayerController player;
        [SerializeField] private Vector3 offset = new Vector3(0f, 15f, -10f);
        [SerializeField] private float smoothSpeed = 5f;
        [SerializeField] private bool lookAtTarget = true;
        private Vector3 velocity = Vector3.zero;

        private void Start()
        {
            // Places the camera at once, so the first frames do not ease in from its scene
            // position.
            transform.position = player.Position + offset;
            transform.LookAt(player.Position);
        }

        private void LateUpdate()
        {
            if (player == null)
                return;

            Vector3 targetPosition = player.Position + offset;

            // The smoothing time is 1 / smoothSpeed, so the default of 5 gives about 0.2 s.
            // SmoothDamp reads and writes velocity by ref, carrying it between frames.
            transform.position = Vector3.SmoothDamp(
                transform.position, 
                targetPosition, 
                ref velocity, 
                1f / smoothSpeed
            );
 
            if (lookAtTarget)
            {
                transform.LookAt(player.Position);
            }
        }
    }
}
