using UnityEngine;

/// <summary>
/// One visit of the physical room. Its real door is drawn when the visit is made; the other two
/// doors are fake.
/// </summary>
public sealed class RoomInstance
{
    public RoomInstance()
    {
        RealDoor = (DoorDirection)Random.Range(0, 3);
    }

    public DoorDirection RealDoor { get; }
}
