/*
 * Moves a crosshair image to the latest pointer position each frame. After TriggerFireAnimation it
 * flashes in fireColor, which fades back to normalColor over fireAnimationDuration seconds; a new
 * trigger during a flash restarts it at full fireColor.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

namespace Game.UI
{
    /// <summary>
    /// Simple crosshair that follows the cursor with fire animation
    /// </summary>
    public class Crosshair : MonoBehaviour
    {
        [SerializeField] private RectTransform crosshairRect;
        [SerializeField] private Image crosshairImage;
        [SerializeField] private Color normalColor = Color.white;
        [SerializeField] private Color fireColor = Color.red;
        [SerializeField] private float fireAnimationDuration = 0.1f;
        
        private float fireAnimationTimer;
        private Vector2 mousePosition;

        private void Update()
        {
            UpdatePosition();
            UpdateAnimation();
        }

        private void UpdatePosition()
        {
            if (crosshairRect != null)
            {
                // The screen-pixel value is written to the world position. This lines up with the
                // cursor on a canvas whose world space is measured in screen pixels, such as a
                // Screen Space Overlay canvas.
                crosshairRect.position = mousePosition;
            }
        }

        private void UpdateAnimation()
        {
            if (fireAnimationTimer > 0)
            {
                fireAnimationTimer -= Time.deltaTime;
                // t runs from 1 down to 0: with a 0.1 s duration, t is 0.5 at 0.05 s after firing,
                // giving a half blend. On the last frame t can drop below 0, and Color.Lerp clamps
                // it to normalColor.
                float t = fireAnimationTimer / fireAnimationDuration;
                
                if (crosshairImage != null)
                {
                    crosshairImage.color = Color.Lerp(normalColor, fireColor, t);
                }
            }
            else if (crosshairImage != null && crosshairImage.color != normalColor)
            {
                crosshairImage.color = normalColor;
            }
        }

        /// <summary>
        /// Called by the new input system when mouse position changes
        /// </summary>
        public void OnMousePosition(InputAction.CallbackContext context)
        {
            mousePosition = context.ReadValue<Vector2>();
        }

        /// <summary>
        /// Triggers the fire animation
        /// </summary>
        public void TriggerFireAnimation()
        {
            fireAnimationTimer = fireAnimationDuration;
        }
    }
}
