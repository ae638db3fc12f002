/*
 * Moves a CharacterController on the XZ plane from a 2D input vector. Velocity eases toward the
 * target, and the body is pulled down when not grounded. Input is stored by the input callback or
 * by SetMoveInput and is used on the next Update.
 */
using UnityEngine;
using Zenject;
using UnityEngine.InputSystem;

namespace Game.Player
{
    [RequireComponent(typeof(CharacterController))]
    public class PlayerMovement : MonoBehaviour
    {
        [Inject] private readonly PlayerSettings settings;

        private CharacterController characterController;
        private Vector2 moveInput;
        private Vector3 currentVelocity;

        public Vector3 Velocity => currentVelocity;
        public bool IsMoving => moveInput.sqrMagnitude > 0.01f;

        private void Awake()
        {
            characterController = GetComponent<CharacterController>();
        }
        
        private void Update()
        {
            HandleMovement();
        }

        private void HandleMovement()
        {
            Vector3 targetVelocity = new Vector3(moveInput.x, 0f, moveInput.y);
            targetVelocity *= settings.MoveSpeed;
            
            // The Lerp factor is Acceleration × frame time: 10 × 0.016 = 0.16 of the gap closed
            // per frame at 60 fps. Factors above 1 clamp, which gives instant speed.
            currentVelocity = Vector3.Lerp(currentVelocity, targetVelocity, 
                settings.Acceleration * Time.deltaTime);

            if (characterController.enabled)
            {
                characterController.Move(currentVelocity * Time.deltaTime);
                
                // isGrounded reflects the Move just made. Gravity is applied as a fixed
                // displacement per second, not as built-up velocity, so falling happens at a
                // constant speed.
                if (!characterController.isGrounded)
                {
                    characterController.Move(Physics.gravity * Time.deltaTime);
                }
            }
        }

        public void OnMove(InputAction.CallbackContext context)
        {
            Debug.Log("Dfsdsfsd");
            moveInput = context.ReadValue<Vector2>();
        }
        
        public void SetMoveInput(Vector2 input)
        {
            moveInput = input;
        }
    }
}
