using PickUpThePhone.Data;
using PickUpThePhone.Interaction;
using PickUpThePhone.Phone;
using PickUpThePhone.Progression;
using PickUpThePhone.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// The room scene as a Unity scene would hold it: its objects, where they stand and their
/// serialized fields, set before the objects awake. The room's centre is the origin; the player
/// stands there facing the Center door (+z), the Right door is toward +x and the Left door toward -x.
/// </summary>
public sealed class RoomScene
{
    public const string SceneName = "Room";

    public InputAction Move { get; } = new InputAction("Move");
    public InputAction Look { get; } = new InputAction("Look");
    public FirstPersonPlayer Player { get; private set; }
    public PhoneController Phone { get; private set; }
    public GameProgressionController Progression { get; private set; }
    public PlayButton PlayButton { get; private set; }
    public GameObject Panel { get; private set; }
    public TextMeshProUGUI Subtitle { get; private set; }
    public TextMeshProUGUI Hint { get; private set; }
    public Image Fade { get; private set; }

    /// <summary>Starts the game on this scene through the engine's start-up.</summary>
    public static RoomScene Load()
    {
        var scene = new RoomScene();
        Engine.Start(SceneName, scene.Layout);
        return scene;
    }

    private void Layout()
    {
        var canvas = Create("Canvas", null, Vector3.zero);
        canvas.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
        Panel = Create("Panel", canvas.transform, Vector3.zero);
        Panel.AddComponent<Image>();
        PlayButton = Create("Play Button", Panel.transform, Vector3.zero).AddComponent<PlayButton>();
        Engine.Serialize(PlayButton, "Panel", Panel);
        Subtitle = HiddenText("Subtitle Text", canvas.transform);
        var subtitles = canvas.AddComponent<SubtitleUI>();
        Engine.Serialize(subtitles, "subtitleText", Subtitle);
        Hint = HiddenText("Hint Text", canvas.transform);
        var fadeObject = Create("Fade", canvas.transform, Vector3.zero);
        Fade = fadeObject.AddComponent<Image>();
        Fade.color = new Color(0f, 0f, 0f, 1f);
        var fade = fadeObject.AddComponent<FadeTransition>();
        Engine.Serialize(fade, "fadeImage", Fade);

        var player = Create("Player", null, Vector3.zero);
        player.AddComponent<CharacterController>();
        Player = player.AddComponent<FirstPersonPlayer>();
        Engine.Serialize(Player, "moveAction", InputActionReference.Create(Move));
        Engine.Serialize(Player, "lookAction", InputActionReference.Create(Look));
        player.AddComponent<InteractionSystem>();
        Create("Camera", player.transform, new Vector3(0f, 1.6f, 0f)).AddComponent<Camera>();

        foreach (var door in new[] { "Center", "Right", "Left" })
        {
            Create("Visual", Create(door, null, Vector3.zero).transform, new Vector3(0f, 1.1f, 5f));
        }
        var rooms = Create("Room Manager", null, Vector3.zero).AddComponent<ProceduralRoomManager>();
        Engine.Serialize(rooms, "hintText", Hint);

        // Within reach to the player's right, below eye height.
        var phone = Create("Phone", null, new Vector3(1.2f, 0.8f, 0f));
        Phone = phone.AddComponent<PhoneController>();
        Engine.Serialize(Phone, "subtitleUI", subtitles);
        Create("Recover", phone.transform, Vector3.zero).transform.localScale = new Vector3(0.3f, 0.15f, 0.3f);

        // Within reach to the left, its front (+z) turned toward the player.
        var nightstand = Create("Nightstand", null, new Vector3(-1.2f, 0f, 0f));
        nightstand.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        Create("N_Drawer_1", nightstand.transform, new Vector3(0f, 0.55f, 0f)).transform.localScale = new Vector3(0.45f, 0.15f, 0.4f);
        Create("N_Drawer_2", nightstand.transform, new Vector3(0f, 0.3f, 0f)).transform.localScale = new Vector3(0.45f, 0.15f, 0.4f);

        Progression = Create("GameManager", null, Vector3.zero).AddComponent<GameProgressionController>();
        Engine.Serialize(Progression, "gameSequence", Sequence());
        Engine.Serialize(Progression, "fadeTransition", fade);
    }

    /// <summary>The story as a GameSequence asset would hold it.</summary>
    private static GameSequence Sequence()
    {
        var creak = new UnityEvent();
        creak.AddListener(() => Debug.Log("[Example] Левая дверь скрипит."));
        var custom = new DoorEvent { eventType = DoorEvent.EventType.Custom, onCustomEvent = creak };

        var sequence = ScriptableObject.CreateInstance<GameSequence>();
        sequence.entries.Add(Call(0, Event(DoorEvent.EventType.IncreaseNightmare),
            Event(DoorEvent.EventType.IncreaseNightmare), Event(DoorEvent.EventType.NextRoom), Event(DoorEvent.EventType.Death),
            ("Не оборачивайся.", 0f, 2.5f), ("Одна из трёх дверей настоящая.", 2.5f, 5f)));
        sequence.entries.Add(new SequenceEntry { type = SequenceEntry.EntryType.Checkpoint, checkpointId = "first-call" });
        sequence.entries.Add(Call(3, Event(DoorEvent.EventType.Death),
            custom, Event(DoorEvent.EventType.IncreaseNightmare, 2), Event(DoorEvent.EventType.NextRoom),
            ("Ты снова здесь.", 0.5f, 3f)));
        sequence.entries.Add(Call(0, Event(DoorEvent.EventType.NextRoom),
            Event(DoorEvent.EventType.NextRoom), Event(DoorEvent.EventType.Death), Event(DoorEvent.EventType.IncreaseNightmare),
            ("Последний звонок.", 0f, 2f)));
        return sequence;
    }

    private static SequenceEntry Call(int maxRings, DoorEvent ignoreEvent, DoorEvent left, DoorEvent center, DoorEvent right,
        params (string text, float start, float end)[] lines)
    {
        var call = ScriptableObject.CreateInstance<PhoneCallData>();
        call.maxRings = maxRings;
        call.ignoreEvent = ignoreEvent;
        call.voiceMessage = new VoiceMessage { speakerName = "Голос" };
        foreach (var line in lines)
        {
            call.voiceMessage.subtitles.Add(new SubtitleEntry { text = line.text, startTime = line.start, endTime = line.end });
        }
        call.doors = new[]
        {
            new DoorConfig { label = "Левая дверь", doorEvent = left },
            new DoorConfig { label = "Центральная дверь", doorEvent = center },
            new DoorConfig { label = "Правая дверь", doorEvent = right },
        };
        return new SequenceEntry { type = SequenceEntry.EntryType.PhoneCall, phoneCall = call };
    }

    private static DoorEvent Event(DoorEvent.EventType type, int nightmareIncrease = 1)
    {
        return new DoorEvent { eventType = type, nightmareIncrease = nightmareIncrease };
    }

    private static TextMeshProUGUI HiddenText(string name, Transform parent)
    {
        var text = Create(name, parent, Vector3.zero).AddComponent<TextMeshProUGUI>();
        text.gameObject.SetActive(false);
        return text;
    }

    /// <summary>A scene object under parent (a root when null), at localPosition.</summary>
    public static GameObject Create(string name, Transform parent = null, Vector3 localPosition = default)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = localPosition;
        return go;
    }
}
