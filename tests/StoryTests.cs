/*
 * Drives GameProgressionController through sequences of calls and door events. Start builds three
 * doors and a phone. It places a controller holding the given sequence, or for null leaves the
 * controller to be bootstrapped. It then runs one frame before the test acts. The helpers build
 * calls whose centre door alone carries a chosen event. The tests cover door labels, nightmare
 * increments, death, skipped entries, custom events, the debug keys and the timing of the fade.
 */
using PickUpThePhone.Data;
using PickUpThePhone.Interaction;
using PickUpThePhone.Phone;
using PickUpThePhone.Progression;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

public class StoryTests
{
    private PhoneController phone;
    private GameProgressionController story;

    /// <summary>Three doors and a phone; the controller is placed with the sequence, or bootstrapped without one.</summary>
    private void Start(GameSequence sequence)
    {
        Engine.Start("Room", () =>
        {
            foreach (var door in new[] { "Left", "Center", "Right" })
            {
                RoomScene.Create(door);
            }
            phone = RoomScene.Create("Phone").AddComponent<PhoneController>();
            // A null sequence leaves out the GameManager, so the bootstrapped controller and its
            // default sequence are used.
            if (sequence != null)
            {
                Engine.Serialize(RoomScene.Create("GameManager").AddComponent<GameProgressionController>(), "gameSequence", sequence);
            }
        });
        story = Object.FindAnyObjectByType<GameProgressionController>();
        Engine.Frame();
    }

    private static SequenceEntry Call(DoorEvent center, DoorEvent ignoreEvent = null)
    {
        var call = ScriptableObject.CreateInstance<PhoneCallData>();
        call.ignoreEvent = ignoreEvent;
        // Only the centre door gets a label and an event; the left and right doors keep default
        // DoorConfig values.
        call.doors = new[] { new DoorConfig(), new DoorConfig { label = "Центр", doorEvent = center }, new DoorConfig() };
        return new SequenceEntry { phoneCall = call };
    }

    private static GameSequence Sequence(params SequenceEntry[] entries)
    {
        var sequence = ScriptableObject.CreateInstance<GameSequence>();
        sequence.entries.AddRange(entries);
        return sequence;
    }

    [Fact]
    public void DefaultSequence_LabelsDoors_IgnoresARingingCall_NextRoomGoesOn_WrongDoorAddsNightmare()
    {
        Start(null);
        int heard = 0;
        story.OnNightmareChanged += level => heard = level;
        // Default labels number the doors from 1, which makes the centre Door 2.
        Assert.Equal("Door 2 [E]", GameObject.Find("Center").GetComponent<Interactable>().promptText);
        Assert.Equal(PhoneState.Ringing, phone.State);

        // Taking a door while the call still rings adds a nightmare level, and the phone keeps
        // ringing.
        Scenes.Use("Center");
        Assert.Equal(1, story.NightmareLevel);
        Assert.Equal(PhoneState.Ringing, phone.State);

        Scenes.Use("Phone");
        // After answering, Left is not counted as wrong on this call, so the level stays at 1.
        Scenes.Use("Left");
        Assert.Equal(1, story.NightmareLevel);

        Scenes.Use("Phone");
        // On the next call the centre counts as wrong, which brings the level to 2 and raises
        // OnNightmareChanged with that value.
        Scenes.Use("Center");
        Assert.Equal(2, story.NightmareLevel);
        Assert.Equal(2, heard);
    }

    [Fact]
    public void DeathDoor_RaisesGameOverAndLoadsTheDeathScreen()
    {
        // The only call carries the Death event on its centre door.
        Start(Sequence(Call(new DoorEvent { eventType = DoorEvent.EventType.Death })));
        bool over = false;
        story.OnGameOver += () => over = true;

        Scenes.Use("Phone");
        Scenes.Use("Center");

        Assert.True(over);
        Assert.Equal("DeathScreen", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void CheckpointsAndEmptyEntriesAreSkipped_CustomInvokesItsEvent_AfterTheLastNothingLoads()
    {
        var custom = new DoorEvent { eventType = DoorEvent.EventType.Custom, onCustomEvent = new UnityEvent() };
        int invoked = 0;
        custom.onCustomEvent.AddListener(() => invoked++);
        // The checkpoint and the empty entry are passed over, so the custom call is the one
        // ringing.
        Start(Sequence(new SequenceEntry { type = SequenceEntry.EntryType.Checkpoint }, new SequenceEntry(), Call(custom)));
        Assert.Equal(PhoneState.Ringing, phone.State);

        Scenes.Use("Phone");
        Scenes.Use("Center");

        Assert.Equal(1, invoked);
        // With no entries left, the phone goes Idle and the doors are deactivated.
        Assert.Equal(PhoneState.Idle, phone.State);
        Assert.False(GameObject.Find("Center").GetComponent<Interactable>().isActive);
    }

    [Fact]
    public void DebugKeys_NSkipsOn_MAddsNightmare()
    {
        Start(null);

        // M adds one nightmare level without changing the current call.
        Scenes.Press(Keyboard.current.mKey);
        Assert.Equal(1, story.NightmareLevel);
        // Each N press skips to the next call while the phone still rings. After three presses the
        // phone is Idle.
        for (int call = 2; call <= 4; call++)
        {
            Assert.Equal(PhoneState.Ringing, phone.State);
            Scenes.Press(Keyboard.current.nKey);
        }

        Assert.Equal(PhoneState.Idle, phone.State);
    }

    [Fact]
    public void WithAFade_TheNextCallLoadsOnlyOnceTheScreenIsDark()
    {
        RoomScene scene = Scenes.Started();
        // The fade starts fully clear.
        Assert.Equal(0f, scene.Fade.color.a);
        Scenes.Use("Phone");

        Scenes.Use("Left");
        // At 0.9 s the screen is darkening but not yet dark, so the old call is still Playing.
        Engine.Run(0.9f);
        Assert.Equal(PhoneState.Playing, scene.Phone.State);
        Assert.InRange(scene.Fade.color.a, 0.8f, 0.99f);

        // By 1.05 s the screen is dark, the next call rings, and Left has been counted as a wrong
        // door.
        Engine.Run(0.15f);
        Assert.Equal(PhoneState.Ringing, scene.Phone.State);
        Assert.InRange(scene.Fade.color.a, 0.85f, 1f);
        Assert.Equal(1, scene.Progression.NightmareLevel);
    }
}
