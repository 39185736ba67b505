/*
 * Turns a door object into a doorway that the room manager uses to move the player between rooms.
 * A manager calls Configure to bind the door to its room and manager, size its trigger, build a
 * solid child collider and hook the Interactable event. Opening goes through TryOpen, from that
 * event or from another caller; it asks the manager for a destination and then enters it. Block
 * shuts the door until Configure runs again, which resets Destination, blocked and enabled.
 */
using PickUpThePhone.Interaction;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public sealed class DoorPortal : MonoBehaviour
{
    private const string PhysicalBlockerName = "DoorPhysicalBlocker";

    [SerializeField]
    private DoorDirection direction;

    [SerializeField]
    private Transform doorVisual;

    /// <summary>
    /// Set only by Configure; TryOpen refuses to run while manager or owner is null.
    /// </summary>
    private ProceduralRoomManager manager;
    private RoomInstance owner;
    /// <summary>
    /// Set by Block and cleared only by Configure; while true, TryOpen returns false without asking
    /// the manager.
    /// </summary>
    private bool blocked;

    public DoorDirection Direction => direction;
    public RoomInstance Owner => owner;
    public RoomInstance Destination { get; private set; }
    public bool IsBlocked => blocked;

    public void Configure(ProceduralRoomManager roomManager, RoomInstance room, DoorDirection doorDirection, Transform visual)
    {
        manager = roomManager;
        owner = room;
        direction = doorDirection;
        doorVisual = visual;
        Destination = null;
        blocked = false;
        // Re-enabling undoes Block, which disables this component, so a reused door works again.
        enabled = true;

        BoxCollider collider = GetComponent<BoxCollider>();
        collider.enabled = true;
        collider.isTrigger = true;

        // The trigger sits 5 units ahead of the door origin on local Z, at the same point as the
        // solid blocker, so a ray toward the doorway can hit it.
        collider.center = new Vector3(0f, 1.1f, 5f);
        collider.size = new Vector3(1.45f, 2.2f, 0.65f);

        EnsurePhysicalBlocker();

        if (doorVisual != null)
        {
            doorVisual.gameObject.SetActive(true);
        }

        Interactable interactable = GetComponent<Interactable>();
        if (interactable == null)
        {
            interactable = gameObject.AddComponent<Interactable>();
        }

        interactable.priority = 5;
        interactable.promptText = "Открыть дверь [E]";
        interactable.isActive = true;
        // Removing first keeps a single OnInteract subscription when Configure runs again on the
        // same door.
        interactable.onInteract.RemoveListener(OnInteract);
        interactable.onInteract.AddListener(OnInteract);
    }

    public void SetDestination(RoomInstance destination)
    {
        Destination = destination;
    }

    public bool TryOpen()
    {
        if (blocked || owner == null || manager == null)
        {
            return false;
        }

        manager.IgnoreCurrentPhoneIfNeeded();
        // Kept in a local: entering a room configures the doors again, which clears Destination.
        RoomInstance destination = Destination = manager.EnsureDestination(owner, this);
        manager.EnterRoom(destination, this);
        // Reports success only when the manager produced a destination.
        return destination != null;
    }

    private void OnInteract()
    {
        TryOpen();
    }

    private void EnsurePhysicalBlocker()
    {
        // Reuses the child found by name, so repeated Configure calls keep one blocker instead of
        // adding another.
        Transform existing = transform.Find(PhysicalBlockerName);
        GameObject blockerObject;

        if (existing == null)
        {
            blockerObject = new GameObject(PhysicalBlockerName);
            blockerObject.transform.SetParent(transform, false);
        }
        else
        {
            blockerObject = existing.gameObject;
        }

        blockerObject.transform.localPosition = new Vector3(0f, 1.1f, 5f);
        blockerObject.transform.localRotation = Quaternion.identity;
        blockerObject.transform.localScale = Vector3.one;

        BoxCollider blocker = blockerObject.GetComponent<BoxCollider>();
        if (blocker == null)
        {
            blocker = blockerObject.AddComponent<BoxCollider>();
        }

        blocker.enabled = true;
        // Solid and a little wider and taller than the trigger (1.8 by 2.35 against 1.45 by 2.2),
        // it stops the character walking through while the trigger still marks the doorway.
        blocker.isTrigger = false;
        blocker.center = Vector3.zero;
        blocker.size = new Vector3(1.8f, 2.35f, 0.5f);
    }

    public void Block()
    {
        blocked = true;
        enabled = false;

        // Only the Collider on this object, the trigger, is switched off; the solid blocker child
        // stays active and the visual stays shown.
        Collider doorCollider = GetComponent<Collider>();
        if (doorCollider != null)
        {
            doorCollider.enabled = false;
        }

        if (doorVisual != null)
        {
            doorVisual.gameObject.SetActive(true);
        }
    }
}
