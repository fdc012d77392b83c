// The start: does the engine's part. Loads the scene, runs a frame, then turns each typed command
// into the player's taps, keys and physics contacts, running one frame after each.
using System;
using System.Globalization;
using System.Linq;
using FantomLib;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        var size = args.Length > 0 ? args[0].Split('x') : new[] { "1080", "1920" };
        Screen.SetResolution(int.Parse(size[0]), int.Parse(size[1]), true);
        PlayerLoop.LoadScene(Scene.Build);
        PlayerLoop.Step();
        string line;
        while (!PlayerLoop.QuitRequested && (line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            if (words[0] == "quit") break;
            try
            {
                if (Run(words)) PlayerLoop.Step();
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                Console.WriteLine(e is IndexOutOfRangeException ? "Missing argument: " + line : e.Message);
            }
        }
        if (!PlayerLoop.QuitRequested) Application.Quit();
    }

    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static GameObject Named(string name) =>
        Scene.Find(name) ?? throw new ArgumentException($"no active object named {name}");

    /// <summary>Carries out one command; false when it was not understood.</summary>
    public static bool Run(string[] words)
    {
        switch (words[0])
        {
            case "tap":
                Input.Tap(words.Length == 3 ? new Vector2(Number(words[1]), Number(words[2])) : Pixel(Named(words[1]).transform));
                return true;
            case "click":
                var button = Named(words[1]).GetComponent<Button>() ?? throw new ArgumentException($"{words[1]} is not a button");
                if (!button.interactable) throw new ArgumentException($"{words[1]} is not interactable");
                var ui = UnityEngine.Object.FindObjectsOfType<UIManager>().FirstOrDefault();
                ui?.OnButtonDown((RectTransform)button.transform);
                button.onClick.Invoke();
                ui?.OnPointerUp((RectTransform)button.transform);
                return true;
            case "key" when words.Length == 2 && words[1] == "escape":
                Input.PressKey(KeyCode.Escape);
                return true;
            case "touch":
                PlayerLoop.Contact(Collider(words[1]), Collider(words[2]), new Vector2(0, words.Length > 3 ? -Number(words[3]) : 0));
                return true;
            case "wait":
                PlayerLoop.Run(Number(words[1]));
                return true;
            case "pause":
            case "resume":
                PlayerLoop.Pause(words[0] == "pause");
                return true;
            case "yes":
            case "no":
                if (!YesNoDialogController.Answer(words[0] == "yes")) Console.WriteLine("No dialog is open");
                return true;
            case "show":
                if (words.Length > 1) Show(Named(words[1]).transform, 0);
                else
                {
                    Console.WriteLine($"Time {Time.time:0.00} s, time scale {Time.timeScale:0.00}");
                    foreach (var root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)) Show(root, 0);
                }
                return true;
            default:
                Console.WriteLine("Unknown command: " + string.Join(' ', words));
                return false;
        }
    }

    static Collider2D Collider(string name) =>
        Named(name).GetComponent<Collider2D>() ?? throw new ArgumentException($"{name} has no collider");

    /// <summary>UI objects are laid out in pixels; world objects are seen through the main camera.</summary>
    static Vector2 Pixel(Transform t)
    {
        var root = t;
        while (root.parent != null) root = root.parent;
        return root.GetComponent<Canvas>() != null ? (Vector2)t.position : (Vector2)Camera.main.WorldToScreenPoint(t.position);
    }

    static void Show(Transform t, int depth)
    {
        if (!t.gameObject.activeInHierarchy || t.name.StartsWith("[")) return;
        var pixel = Pixel(t);
        var text = t.GetComponent<Text>();
        var image = t.GetComponent<Image>();
        var particles = t.GetComponent<ParticleSystem>();
        var sprite = t.GetComponent<SpriteRenderer>();
        Console.WriteLine($"{new string(' ', 2 * depth)}{t.name} ({pixel.x:0}, {pixel.y:0})" +
            (text != null ? $" \"{text.text}\"" : "") + (image?.sprite != null ? $" [{image.sprite.name}]" : "") +
            (particles != null && particles.particleCount > 0 ? $" {particles.particleCount} particles" : "") +
            (sprite != null && t.localScale != Vector3.one ? $" scale {t.localScale}" : ""));
        for (int i = 0; i < t.childCount; i++) Show(t.GetChild(i), depth + 1);
    }
}
