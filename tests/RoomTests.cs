/*
 * Tests the procedural rooms. The real door, once the phone's hint has named it, moves the player
 * into a new room whose doors are laid out again. A fake door opened while the phone rings ignores
 * the call and stays blocked. PlayerDoorInteractor opens the door its camera faces. The first two
 * tests use the started scene and the third a bare scene with a room manager.
 */
using System.Linq;
using PickUpThePhone.Phone;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class RoomTests
{
    [Fact]
    public void RealDoor_LeadsIntoANewRoom_WithTheDoorsLaidOutAgain_AfterThePhoneShowedTheHint()
    {
        RoomScene scene = Scenes.Started();
        // Exactly one of the three portals faces its room's RealDoor.
        DoorPortal real = Scenes.Portals().Single(portal => portal.Direction == portal.Owner.RealDoor);
        RoomInstance first = real.Owner;
        Scenes.Use("Phone");
        Assert.True(scene.Hint.gameObject.activeSelf);
        // The hint must name the real door's side with the matching word for centre, right or
        // left.
        Assert.Contains(real.Direction == DoorDirection.Center ? "центральная" : real.Direction == DoorDirection.Right ? "правая" : "левая", scene.Hint.text);
        scene.Player.Teleport(new Vector3(0f, 0f, 3f), Quaternion.identity);

        // Starting from z 3, the real door must still move the player back to the origin.
        Assert.True(real.TryOpen());

        Assert.Equal(Vector3.zero, scene.Player.transform.position);
        Assert.False(scene.Hint.gameObject.activeSelf);
        // Every portal now belongs to the new room rather than the first one, and none has a
        // destination yet.
        Assert.All(Scenes.Portals(), portal =>
        {
            Assert.NotSame(first, portal.Owner);
            Assert.Same(real.Owner, portal.Owner);
            Assert.Null(portal.Destination);
        });
        // In the new layout the right portal faces +x.
        Assert.Equal(new Vector3(1f, 0f, 0f), Scenes.Portal(DoorDirection.Right).transform.forward);
    }

    [Fact]
    public void FakeDoor_IsBlockedAndLeavesThePlayer_AfterIgnoringTheRingingPhone()
    {
        RoomScene scene = Scenes.Started();
        DoorPortal fake = Scenes.Portals().First(portal => portal.Direction != portal.Owner.RealDoor);
        scene.Player.Teleport(new Vector3(0f, 0f, 3f), Quaternion.identity);

        // A fake door refuses to open. As a side effect, the still-ringing phone becomes Ignored.
        Assert.False(fake.TryOpen());

        Assert.Equal(PhoneState.Ignored, scene.Phone.State);
        Assert.True(fake.IsBlocked);
        Assert.Null(fake.Destination);
        Assert.Equal(new Vector3(0f, 0f, 3f), scene.Player.transform.position);
        // Once blocked, the door stays shut when tried again.
        Assert.False(fake.TryOpen());
    }

    [Fact]
    public void PlayerDoorInteractor_OpensTheDoorItsCameraFacesOnE()
    {
        Engine.Start("Room", () =>
        {
            foreach (var door in new[] { "Center", "Right", "Left" })
            {
                RoomScene.Create(door);
            }
            RoomScene.Create("Room Manager").AddComponent<ProceduralRoomManager>();
            var player = RoomScene.Create("Player");
            RoomScene.Create("Camera", player.transform, new Vector3(0f, 1.6f, 2f)).AddComponent<Camera>();
            player.AddComponent<PlayerDoorInteractor>();
        });
        Engine.Frame();
        DoorPortal center = Scenes.Portal(DoorDirection.Center);
        RoomInstance first = center.Owner;

        Scenes.Press(Keyboard.current.eKey);

        // Either outcome shows the press reached the centre door: a fake door blocks, and a real
        // one replaces its owner room.
        Assert.True(center.IsBlocked || center.Owner != first);
    }
}
