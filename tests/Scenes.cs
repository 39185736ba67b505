using System.Linq;
using PickUpThePhone.Interaction;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

// The stand-in's engine is one per process, as Unity's is.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Scene pieces and player input for the tests, driven through the stand-in's frames.</summary>
internal static class Scenes
{
    /// <summary>The example's room scene, faded in, with its first call ringing.</summary>
    public static RoomScene Started()
    {
        RoomScene scene = RoomScene.Load();
        scene.PlayButton.OnPlayClick();
        Engine.Run(1.1f);
        return scene;
    }

    public static void Press(KeyControl key)
    {
        key.Press();
        Engine.Frame();
    }

    public static void Look(RoomScene scene, float dx, float dy)
    {
        scene.Look.SetValue(new Vector2(dx, dy));
        Engine.Frame();
        scene.Look.SetValue(Vector2.zero);
    }

    /// <summary>What E does to the object that InteractionSystem aims at.</summary>
    public static void Use(string name) => GameObject.Find(name).GetComponent<Interactable>().Interact();

    public static DoorPortal Portal(DoorDirection direction) => GameObject.Find(direction.ToString()).GetComponent<DoorPortal>();

    public static DoorPortal[] Portals() => new[] { DoorDirection.Left, DoorDirection.Center, DoorDirection.Right }.Select(Portal).ToArray();
}
