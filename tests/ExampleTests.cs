/*
 * Plays the example scene from start to finish. It answers the ringing phone, waits out the
 * message, walks to a door and opens it, then expects the next call to ring with no nightmare
 * added.
 */
using PickUpThePhone.Phone;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class ExampleTests
{
    [Fact]
    public void ExampleScene_PickingUpThePhoneAndChoosingADoor_ReachesTheNextCall()
    {
        RoomScene scene = Scenes.Started();
        Assert.Equal(PhoneState.Ringing, scene.Phone.State);

        // The second look uses the opposite deltas, which turns the camera back to the direction
        // it had before the first look.
        Scenes.Look(scene, 900f, -340f);
        Scenes.Press(Keyboard.current.eKey);
        Assert.Equal(PhoneState.Playing, scene.Phone.State);
        Engine.Run(5f);
        Assert.Equal(PhoneState.Finished, scene.Phone.State);

        Scenes.Look(scene, -900f, 340f);
        scene.Move.SetValue(new Vector2(0f, 1f));
        Engine.Run(0.8f);
        scene.Move.SetValue(Vector2.zero);
        Scenes.Press(Keyboard.current.eKey);
        // The 1.1 s run lasts longer than the fade that follows a door, so the next call has
        // loaded. A level of 0 means the chosen door was not counted as wrong.
        Engine.Run(1.1f);

        Assert.Equal(PhoneState.Ringing, scene.Phone.State);
        Assert.Equal(0, scene.Progression.NightmareLevel);
    }
}
