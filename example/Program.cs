using System;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts the room scene through the stand-in's start-up and runs it on commands read one a line
/// from standard input, printing a status line after each.
/// </summary>
public static class Program
{
    private const string Commands =
        "Commands: play | move X Y SECONDS | look DX DY | e | n | m | wait SECONDS | pause | resume | quit";

    public static void Main()
    {
        // A fixed seed draws the same real doors on every run, so the README's walk-through holds.
        UnityEngine.Random.InitState(1);
        RoomScene scene = RoomScene.Load();
        Console.WriteLine(Commands);
        Console.WriteLine(Status(scene));

        for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
        {
            try
            {
                Run(scene, line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine(Commands);
            }
            Console.WriteLine(Status(scene));
        }
    }

    private static void Run(RoomScene scene, string[] words)
    {
        switch (words.Length > 0 ? words[0] : string.Empty)
        {
            case "play":
                scene.PlayButton.OnPlayClick();
                break;
            case "move":
                scene.Move.SetValue(new Vector2(Number(words[1]), Number(words[2])));
                Engine.Run(Number(words[3]));
                scene.Move.SetValue(Vector2.zero);
                break;
            case "look":
                scene.Look.SetValue(new Vector2(Number(words[1]), Number(words[2])));
                Engine.Frame();
                scene.Look.SetValue(Vector2.zero);
                break;
            case "e":
                Press(Keyboard.current.eKey);
                break;
            case "n":
                Press(Keyboard.current.nKey);
                break;
            case "m":
                Press(Keyboard.current.mKey);
                break;
            case "wait":
                Engine.Run(Number(words[1]));
                break;
            case "pause":
                GameObject.Find("YandexGamesBootstrap").SendMessage("OnYandexGamePause");
                break;
            case "resume":
                GameObject.Find("YandexGamesBootstrap").SendMessage("OnYandexGameResume");
                break;
            default:
                Console.WriteLine(Commands);
                break;
        }
    }

    private static void Press(KeyControl key)
    {
        key.Press();
        Engine.Frame();
    }

    private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    private static string Status(RoomScene scene)
    {
        string status = $"[{SceneManager.GetActiveScene().name}]";
        if (scene.Progression == null)
        {
            return status;
        }

        Transform player = scene.Player.transform;
        float heading = MathF.Atan2(player.forward.x, player.forward.z) * 180f / MathF.PI;
        status += $" position {player.position}, heading {heading:F0}°, phone {scene.Phone.State}, nightmare {scene.Progression.NightmareLevel}";
        status += Shown("prompt", GameObject.Find("Prompt Label")?.GetComponent<TextMeshProUGUI>());
        status += Shown("subtitle", scene.Subtitle) + Shown("hint", scene.Hint);
        return status + (scene.Fade.color.a >= 1f ? " | screen dark" : string.Empty);
    }

    private static string Shown(string label, TextMeshProUGUI text) =>
        text != null && text.gameObject.activeInHierarchy && !string.IsNullOrEmpty(text.text) ? $" | {label} \"{text.text}\"" : string.Empty;
}
