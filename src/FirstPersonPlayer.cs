/*
 * Drives a first-person character through a CharacterController from the move and look input
 * actions. Each Update applies look first, yawing the body and pitching the camera, then movement
 * with gravity. Teleport places the player directly and sets a counter that HandleMovement reads,
 * so falling speed is reset for two frames after the jump.
 */
using UnityEngine;
using UnityEngine.InputSystem;

[RequireComponent(typeof(CharacterController))]
public class FirstPersonPlayer : MonoBehaviour
{
    [Header("Look")]
    [SerializeField]
    private Transform cameraRoot;

    [Header("Movement")]
    [SerializeField]
    private float walkSpeed = 4f;
    [SerializeField]
    private float gravity = -18f;

    [SerializeField]
    private float mouseSensitivity = 2f;
    [SerializeField]
    private float minLookAngle = -80f;
    [SerializeField]
    private float maxLookAngle = 80f;

    [Header("Input")]
    [SerializeField]
    private InputActionReference moveAction;
    [SerializeField]
    private InputActionReference lookAction;

    private CharacterController controller;
    /// <summary>
    /// Vertical speed in units per second; pinned to -2 when grounded so the controller keeps
    /// pressing into the floor.
    /// </summary>
    private float verticalVelocity;
    private float pitch;
    /// <summary>
    /// Counts down in HandleMovement; while above zero the player is treated as grounded.
    /// </summary>
    private int groundedFramesAfterTeleport;

    private void Awake()
    {
        controller = GetComponent<CharacterController>();

        // Falls back to the first child camera; if none exists, only yaw is applied.
        if (cameraRoot == null)
        {
            Camera camera = GetComponentInChildren<Camera>();
            if (camera != null)
            {
                cameraRoot = camera.transform;
            }
        }
    }

    private void OnEnable()
    {
        // Both references must be assigned in the Inspector, since these lines dereference them.
        moveAction.action.Enable();
        lookAction.action.Enable();
    }

    private void OnDisable()
    {
        moveAction.action.Disable();
        lookAction.action.Disable();
    }

    private void Start()
    {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    private void Update()
    {
        HandleLook();
        HandleMovement();
    }

    public void Teleport(Vector3 position, Quaternion rotation)
    {
        // An enabled CharacterController overrides direct transform changes, so it is switched off
        // around the move and restored only if it was on.
        bool shouldReenableController = controller != null && controller.enabled;

        if (controller != null)
        {
            controller.enabled = false;
        }

        transform.SetPositionAndRotation(position, rotation);
        verticalVelocity = 0f;
        groundedFramesAfterTeleport = 2;
        // Pushes the new transform to the physics scene before the controller moves again.
        Physics.SyncTransforms();

        if (controller != null)
        {
            controller.enabled = shouldReenableController;
            if (shouldReenableController)
            {
                // A tiny downward move lets the controller touch the floor and update isGrounded
                // at once.
                controller.Move(Vector3.down * 0.02f);
            }
        }
    }

    private void HandleMovement()
    {
        Vector2 input = moveAction.action.ReadValue<Vector2>();
        Vector3 localMove = new Vector3(input.x, 0f, input.y);
        localMove = Vector3.ClampMagnitude(localMove, 1f);

        Vector3 worldMove = transform.TransformDirection(localMove) * walkSpeed;

        if (controller.isGrounded || groundedFramesAfterTeleport > 0)
        {
            if (verticalVelocity < 0f)
            {
                // With gravity -18 at 50 fps, the reset to -2 plus the next line's -0.36 moves a
                // grounded player down about 0.047 units per frame.
                verticalVelocity = -2f;
            }
        }

        if (groundedFramesAfterTeleport > 0)
        {
            groundedFramesAfterTeleport--;
        }

        verticalVelocity += gravity * Time.deltaTime;
        worldMove.y = verticalVelocity;

        controller.Move(worldMove * Time.deltaTime);
    }

    private void HandleLook()
    {
        Vector2 delta = lookAction.action.ReadValue<Vector2>();
        // With sensitivity 2 each unit of delta turns 0.1 degrees, so a 10-unit mouse move yaws 1
        // degree.
        float yaw = delta.x * mouseSensitivity * 0.05f;
        float pitchDelta = delta.y * mouseSensitivity * 0.05f;

        transform.Rotate(Vector3.up * yaw);

        if (cameraRoot == null)
        {
            return;
        }

        // Subtracting makes positive delta.y tilt the camera up, since positive X rotation pitches
        // it down.
        pitch = Mathf.Clamp(pitch - pitchDelta, minLookAngle, maxLookAngle);
        cameraRoot.localRotation = Quaternion.Euler(pitch, 0f, 0f);
    }
}
