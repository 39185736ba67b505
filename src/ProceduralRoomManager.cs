using PickUpThePhone.Phone;
using TMPro;
using UnityEngine;

/// <summary>
/// Stands at the centre of the one physical room and lays out the three door portals around it for
/// the current RoomInstance. Only the current room's real door leads on, into a new room.
/// </summary>
public sealed class ProceduralRoomManager : MonoBehaviour
{
    [SerializeField]
    private FirstPersonPlayer player;

    [SerializeField]
    private PhoneController phone;

    [SerializeField]
    private TextMeshProUGUI hintText;

    // Indexed by DoorDirection, whose values are not the left-to-right order.
    private readonly DoorPortal[] portals = new DoorPortal[3];
    private RoomInstance currentRoom;

    private void Start()
    {
        if (player == null)
        {
            player = FindAnyObjectByType<FirstPersonPlayer>();
        }

        if (phone == null)
        {
            phone = FindAnyObjectByType<PhoneController>();
        }

        for (int i = 0; i < portals.Length; i++)
        {
            // The portals are the scene's door objects, named after their direction.
            GameObject door = GameObject.Find(((DoorDirection)i).ToString());
            if (door == null)
            {
                continue;
            }

            portals[i] = door.GetComponent<DoorPortal>();
            if (portals[i] == null)
            {
                portals[i] = door.AddComponent<DoorPortal>();
            }
        }

        currentRoom = new RoomInstance();
        ConfigurePortals();
    }

    public void IgnoreCurrentPhoneIfNeeded()
    {
        if (phone != null && phone.State == PhoneState.Ringing)
        {
            phone.ForceIgnore();
        }
    }

    /// <summary>
    /// Only the owner's real door gets a destination, a new room made the first time it is asked.
    /// </summary>
    public RoomInstance EnsureDestination(RoomInstance owner, DoorPortal door)
    {
        if (door.Destination != null)
        {
            return door.Destination;
        }

        if (door.Direction != owner.RealDoor)
        {
            return null;
        }

        RoomInstance next = new RoomInstance();
        door.SetDestination(next);
        return next;
    }

    public void EnterRoom(RoomInstance destination, DoorPortal door)
    {
        if (destination == null)
        {
            door.Block();
            return;
        }

        currentRoom = destination;
        ConfigurePortals();
        SetHint(false);

        if (player != null)
        {
            player.Teleport(transform.position, transform.rotation);
        }
    }

    public void ShowCurrentDoorHint()
    {
        SetHint(true);
    }

    private void ConfigurePortals()
    {
        for (int i = 0; i < portals.Length; i++)
        {
            if (portals[i] == null)
            {
                continue;
            }

            // Each portal stands at the centre turned toward its wall: Center ahead, Right +90,
            // Left -90. Its trigger lies 5 m out at that wall.
            DoorDirection direction = (DoorDirection)i;
            float yaw = direction == DoorDirection.Right ? 90f : direction == DoorDirection.Left ? -90f : 0f;
            Transform door = portals[i].transform;
            door.SetPositionAndRotation(transform.position, transform.rotation * Quaternion.Euler(0f, yaw, 0f));
            portals[i].Configure(this, currentRoom, direction, door.Find("Visual"));
        }
    }

    private void SetHint(bool visible)
    {
        if (hintText == null)
        {
            return;
        }

        string door = currentRoom.RealDoor == DoorDirection.Center ? "центральная"
            : currentRoom.RealDoor == DoorDirection.Right ? "правая" : "левая";
        hintText.text = $"Настоящая дверь — {door}";
        hintText.gameObject.SetActive(visible);
    }
}
