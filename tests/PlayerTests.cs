/*
 * Covers the player side of the scene: the play button hiding its panel, walking speed, gravity
 * and the limits on looking. It also checks how InteractionSystem picks which Interactable to
 * prompt and use. The last test builds its own minimal scene with a player, a camera and two
 * targets.
 */
using PickUpThePhone.Interaction;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class PlayerTests
{
    [Fact]
    public void PlayButton_HidesItsPanel()
    {
        RoomScene scene = RoomScene.Load();

        scene.PlayButton.OnPlayClick();

        Assert.False(scene.Panel.activeSelf);
    }

    [Fact]
    public void Player_WalksNoFasterDiagonally_FallsToTheFloor_AndLooksWithinEightyDegrees()
    {
        RoomScene scene = RoomScene.Load();
        Transform player = scene.Player.transform;

        // If diagonal input were unscaled, one second of (1,1) would cover about 5.66 units (4 ×
        // 1.41). The range 3.9 to 4.1 shows the speed stays at one axis's speed.
        scene.Move.SetValue(new Vector2(1f, 1f));
        Engine.Run(1f);
        scene.Move.SetValue(Vector2.zero);
        Assert.InRange(new Vector3(player.position.x, 0f, player.position.z).magnitude, 3.9f, 4.1f);

        scene.Player.Teleport(new Vector3(0f, 3f, 0f), Quaternion.identity);
        // The position may already have dropped by up to 0.1 right after teleporting.
        Assert.InRange(player.position.y, 2.9f, 3f);
        Engine.Run(1f);
        // After one second the player has settled exactly on the floor at the origin.
        Assert.Equal(new Vector3(0f, 0f, 0f), player.position);

        // A yaw of 900 turns the body to face +x. A pitch of 2000 is clamped at 80°, which leaves
        // the camera's forward y at sin 80° ≈ 0.985.
        Scenes.Look(scene, 900f, 2000f);
        Assert.Equal(new Vector3(1f, 0f, 0f), player.forward);
        Assert.InRange(player.Find("Camera").forward.y, 0.98f, 0.99f);
    }

    [Fact]
    public void InteractionSystem_PromptsTheBestVisibleTargetAndInteractsOnE()
    {
        Interactable near = null, far = null;
        Engine.Start("Test", () =>
        {
            var player = RoomScene.Create("Player");
            RoomScene.Create("Camera", player.transform, new Vector3(0f, 1.6f, 0f)).AddComponent<Camera>();
            player.AddComponent<InteractionSystem>();
            // Near is straight ahead at z 1.2 with priority 0. Far is 0.25 to the side at z 1.5
            // with priority 5.
            near = Target("Near", 0f, 1.2f, 0);
            far = Target("Far", 0.25f, 1.5f, 5);
        });
        int uses = 0;
        far.onInteract.AddListener(() => uses++);

        Engine.Frame();
        var label = GameObject.Find("Prompt Label").GetComponent<TextMeshProUGUI>();
        // Far wins although it is farther away and off-centre, so in this setup priority outranks
        // distance.
        Assert.Equal("[E] Far", label.text);
        Scenes.Press(Keyboard.current.eKey);
        Assert.Equal(1, uses);

        // Once Far is inactive, Near becomes the prompt on the next frame.
        far.isActive = false;
        Engine.Frame();
        Assert.Equal("[E] Near", label.text);

        // A wall at z 0.8 sits between the camera and both targets, so no prompt label is active.
        RoomScene.Create("Wall", null, new Vector3(0f, 1.6f, 0.8f)).AddComponent<BoxCollider>();
        Engine.Frame();
        Assert.False(label.gameObject.activeInHierarchy);
    }

    private static Interactable Target(string name, float x, float z, int priority)
    {
        var go = RoomScene.Create(name, null, new Vector3(x, 1.6f, z));
        go.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
        var interactable = go.AddComponent<Interactable>();
        interactable.promptText = name;
        interactable.priority = priority;
        return interactable;
    }
}
