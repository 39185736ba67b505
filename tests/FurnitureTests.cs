/*
 * Checks a drawer in the started scene. Pressing E swaps its prompt to the close text at once and
 * slides it 0.35 along local z within about a tenth of a second. A second press slides it back and
 * restores the open prompt.
 */
using PickUpThePhone.Furniture;
using PickUpThePhone.Interaction;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class FurnitureTests
{
    [Fact]
    public void Drawer_SlidesOpenOnEAndShutAgain_ItsPromptChanging()
    {
        RoomScene scene = Scenes.Started();
        var drawer = GameObject.Find("N_Drawer_1");
        Assert.NotNull(drawer.GetComponent<BoxCollider>());
        Assert.NotNull(drawer.GetComponent<InteractiveDrawer>());
        var interactable = drawer.GetComponent<Interactable>();
        Vector3 closed = drawer.transform.localPosition;

        // This look aims the camera at the drawer, so the E press reaches it through the
        // interaction system.
        Scenes.Look(scene, -900f, -400f);
        Scenes.Press(Keyboard.current.eKey);
        Assert.Equal("Закрыть ящик [E]", interactable.promptText);
        Engine.Run(0.03f);
        Assert.Equal("Закрыть ящик [E]", GameObject.Find("Prompt Label").GetComponent<TextMeshProUGUI>().text);
        // At 0.03 s the drawer is between 0.1 and 0.2 of its 0.35 travel, which shows the slide is
        // animated rather than instant.
        Assert.InRange(drawer.transform.localPosition.z, 0.1f, 0.2f);
        Engine.Run(0.1f);
        // By 0.13 s in total the slide has ended exactly at the open offset.
        Assert.Equal(closed + new Vector3(0f, 0f, 0.35f), drawer.transform.localPosition);

        Scenes.Press(Keyboard.current.eKey);
        Engine.Run(0.2f);
        // Closing takes the same kind of slide, so 0.2 s is enough to return exactly to the
        // recorded closed position.
        Assert.Equal(closed, drawer.transform.localPosition);
        Assert.Equal("Открыть ящик [E]", interactable.promptText);
    }
}
