/*
 * Drives the game from text commands. Main builds the scene once, then reads standard input line
 * by line. Each command becomes a button action, a key press, a number of frames or a printout,
 * and the engine's quit messages run at the end. Button commands go through Click, which acts only
 * when an object of that name is active, so a command for a hidden menu prints a notice instead.
 * Look reports what is visible and audible after the frames run so far.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Does the host's part: loads SampleScene, then reads commands, one a line, until quit or the
/// end of the input.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // The first argument, if any, replaces the score server address that the built
        // ScoreManager receives.
        SampleScene.Start(args.Length > 0 ? args[0] : SampleScene.ScoreServer);
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            // Splits at most once: "name Ann Lee" gives the command "name" and the argument "Ann
            // Lee", while an empty line gives "" and falls through to the help text.
            var words = line.Trim().Split(' ', 2);
            string argument = words.Length > 1 ? words[1] : "";
            try
            {
                switch (words[0])
                {
                    case "start":
                        Click("Start", () => Object.FindObjectOfType<GameManager>().StartGame());
                        break;
                    case "pause":
                        Click("Pause", () => Object.FindObjectOfType<GameManager>().PauseGame());
                        break;
                    case "credits":
                        Click("CreditsButton", () => Object.FindObjectOfType<GameManager>().Credits());
                        break;
                    case "spotify":
                        Click("Spotify", () => Object.FindObjectOfType<ScoreManager>().Spotify());
                        break;
                    case "name":
                        Click("NameField", () => Object.FindObjectOfType<ScoreManager>().SetUsername(argument));
                        break;
                    case "press":
                        // Key names match case-insensitively ("space" is KeyCode.Space); an
                        // unknown name throws ArgumentException, which is printed below.
                        Engine.Press(Enum.Parse<KeyCode>(argument, true));
                        break;
                    case "wait":
                        // Each step is one 0.02-second engine frame, so "wait 50" advances game
                        // time by one second; a count of zero or less runs no frames.
                        for (int i = int.Parse(argument); i > 0; i--)
                        {
                            Engine.Frame();
                        }
                        break;
                    case "look":
                        Look();
                        break;
                    default:
                        Console.WriteLine("commands: start, pause, credits, spotify, name TEXT, press KEY, wait N, look, quit");
                        break;
                }
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException)
            {
                Console.WriteLine(e.Message);
            }
        }
        Engine.Quit();
    }

    /// <summary>
    /// A button or field can only be used while it is shown.
    /// </summary>
    private static void Click(string name, Action action)
    {
        // FindObjectsOfType skips inactive objects, so the name is found only while that object
        // and its parents are active.
        if (Object.FindObjectsOfType<Transform>().Any(t => t.gameObject.name == name))
        {
            action();
        }
        else
        {
            Console.WriteLine(name + " is not shown");
        }
    }

    /// <summary>
    /// Prints every shown object with a renderer or a text, and every sound that plays.
    /// </summary>
    private static void Look()
    {
        foreach (var t in Object.FindObjectsOfType<Transform>())
        {
            var sprite = t.GetComponent<SpriteRenderer>();
            var renderer = t.GetComponent<Renderer>();
            var text = t.GetComponent<Text>();
            if (text != null)
            {
                Console.WriteLine($"{t.gameObject.name} {t.position} \"{text.text}\"");
            }
            else if (sprite != null)
            {
                Console.WriteLine($"{t.gameObject.name} {t.position} {sprite.color}");
            }
            else if (renderer != null)
            {
                Console.WriteLine($"{t.gameObject.name} {t.position} offset {renderer.sharedMaterial.GetTextureOffset("_MainTex")}");
            }
        }
        foreach (var source in Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying))
        {
            Console.WriteLine($"sound: {source.gameObject.name} plays {source.playingClip.name}");
        }
        Console.WriteLine($"time {Time.time:F2}");
    }
}
