/*
 * Lets the player open doors by pressing E: a ray from the camera finds the door it points at and
 * calls TryOpen on it.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public sealed class PlayerDoorInteractor : MonoBehaviour
{
    [SerializeField]
    private Camera playerCamera;

    [SerializeField]
    private float interactDistance = 3.2f;

    private InputAction interactAction;

    private void Awake()
    {
        if (playerCamera == null)
        {
            playerCamera = GetComponentInChildren<Camera>();
        }

        if (playerCamera == null)
        {
            // Camera.main is used only when no child camera exists.
            playerCamera = Camera.main;
        }

        interactAction = new InputAction("Interact", InputActionType.Button, "<Keyboard>/e");
    }

    private void OnEnable()
    {
        interactAction.Enable();
        interactAction.performed += OnInteract;
    }

    private void OnDisable()
    {
        interactAction.performed -= OnInteract;
        interactAction.Disable();
    }

    private void OnInteract(InputAction.CallbackContext context)
    {
        if (playerCamera == null)
        {
            return;
        }

        Ray ray = new Ray(playerCamera.transform.position, playerCamera.transform.forward);
        // Collide lets the ray hit trigger colliders such as a door's trigger; a hit on the solid
        // blocker child still reaches the door through GetComponentInParent.
        if (!Physics.Raycast(ray, out RaycastHit hit, interactDistance, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Collide))
        {
            return;
        }

        DoorPortal door = hit.collider.GetComponentInParent<DoorPortal>();
        if (door != null)
        {
            door.TryOpen();
        }
    }
}
