/*
 * Checks startup. Loading the room creates one bootstrap that reports ready only after the first
 * frame and survives a scene change. Bootstrapping equips only a room scene that lacks a
 * controller. Platform pause messages freeze time and audio until a resume message arrives.
 * ReadyReported reads the bootstrap's static flag by reflection.
 */
using System.Linq;
using System.Reflection;
using PickUpThePhone.Doors;
using PickUpThePhone.Interaction;
using PickUpThePhone.Phone;
using PickUpThePhone.Platform;
using PickUpThePhone.Progression;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartupTests
{
    private static readonly FieldInfo ReadyReported = typeof(YandexGamesBootstrap).GetField("readyReported", BindingFlags.NonPublic | BindingFlags.Static);

    [Fact]
    public void StartUp_MakesOnePersistentBootstrapThatReportsReadyAfterTheFirstFrame()
    {
        // The flag is static and outlives scenes, so an earlier test may have set it. It is reset
        // here so the first frame can be observed.
        ReadyReported.SetValue(null, false);
        RoomScene scene = RoomScene.Load();

        Assert.Single(Object.FindObjectsByType<YandexGamesBootstrap>(FindObjectsSortMode.None));
        // The flag is still false before any frame has run.
        Assert.False((bool)ReadyReported.GetValue(null));
        Engine.Frame();
        Assert.True((bool)ReadyReported.GetValue(null));

        SceneManager.LoadScene("DeathScreen");
        // Unity's overloaded == treats the destroyed controller as null, which Assert.Null would
        // not, since it sees the plain C# reference.
        Assert.True(scene.Progression == null);
        // The bootstrap is still found after the scene load, so it persists across scenes.
        Assert.NotNull(GameObject.Find("YandexGamesBootstrap"));
    }

    [Fact]
    public void BootstrapRoomScene_EquipsOnlyARoomSceneWithoutAController()
    {
        Engine.Start("Room", () =>
        {
            foreach (var door in new[] { "Left", "Center", "Right" })
            {
                RoomScene.Create(door);
            }
            RoomScene.Create("Player");
            // The phone gets its controller, and its Recover child is expected to receive a
            // BoxCollider from bootstrapping.
            RoomScene.Create("Recover", RoomScene.Create("Phone").transform).transform.parent.gameObject.AddComponent<PhoneController>();
        });
        Engine.Frame();

        Assert.NotNull(GameObject.Find("GameManager").GetComponent<GameProgressionController>());
        Assert.All(new[] { "Left", "Center", "Right" }, door => Assert.NotNull(GameObject.Find(door).GetComponent<DoorController>()));
        Assert.NotNull(GameObject.Find("Player").GetComponent<InteractionSystem>());
        Assert.NotNull(GameObject.Find("Recover").GetComponent<BoxCollider>());

        // A scene named Other, even with a Left object, gets no GameManager.
        Engine.Start("Other", () => RoomScene.Create("Left"));
        Assert.Null(GameObject.Find("GameManager"));

        RoomScene.Load();
        // The real room scene already has its controller, so bootstrapping adds no second one.
        Assert.Single(Object.FindObjectsByType<GameProgressionController>(FindObjectsSortMode.None));
    }

    [Fact]
    public void PlatformPause_StopsTimeAndAudioUntilResume()
    {
        RoomScene scene = Scenes.Started();
        Scenes.Use("Phone");
        var bootstrap = GameObject.Find("YandexGamesBootstrap");

        bootstrap.SendMessage("OnYandexGamePause");
        // Three seconds while paused leave the subtitle on the same line.
        Engine.Run(3f);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(AudioListener.pause);
        Assert.Equal("Голос: Не оборачивайся.", scene.Subtitle.text);

        bootstrap.SendMessage("OnYandexGameResume");
        // After resume the message moves on to the next line.
        Engine.Run(3f);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(AudioListener.pause);
        Assert.Equal("Голос: Одна из трёх дверей настоящая.", scene.Subtitle.text);
    }
}
