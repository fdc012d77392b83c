// Stand-in for the Unity engine's time, input, screen, camera, saved preferences, logging,
// application, handheld, audio and attribute types. Nothing is drawn or heard: what a player
// would see or hear is printed as a line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale { get; set; } = 1;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Advance()
        {
            // Every frame lasts exactly one sixtieth of a second of unscaled time here, whereas
            // Unity measures the real frame time.
            unscaledDeltaTime = 1f / 60;
            deltaTime = unscaledDeltaTime * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            timeScale = 1;
            deltaTime = unscaledDeltaTime = time = 0;
            fixedDeltaTime = 0.02f;
        }
    }

    public static class Input
    {
        static bool tapPending, tapNow;
        static KeyCode keyPending, keyNow;
        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Only button 0 ever reports a press here; Unity also reports presses of buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && tapNow;
        public static bool GetKeyUp(KeyCode key) => key != KeyCode.None && keyNow == key;

        /// <summary>Host hook: a touch at that screen pixel during the next frame.</summary>
        public static void Tap(Vector2 pixels)
        {
            tapPending = true;
            mousePosition = pixels;
        }

        /// <summary>Host hook: that key is released during the next frame.</summary>
        public static void PressKey(KeyCode key) => keyPending = key;

        internal static void BeginFrame()
        {
            tapNow = tapPending;
            keyNow = keyPending;
            tapPending = false;
            keyPending = KeyCode.None;
        }

        internal static void EndFrame()
        {
            tapNow = false;
            keyNow = KeyCode.None;
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static float dpi { get; set; } = 480;

        /// <summary>
        /// The fullscreen flag is ignored here, whereas Unity applies it.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    /// <summary>An orthographic camera looking into the screen (+z).</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public Rect rect = new Rect(0, 0, 1, 1);
        public float aspect => Screen.width * rect.width / (Screen.height * rect.height);

        public static Camera main =>
            PlayerLoop.objects.Where(g => g.activeInHierarchy && g.CompareTag("MainCamera"))
                .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        public Ray ScreenPointToRay(Vector3 pixel)
        {
            float u = (pixel.x - rect.x * Screen.width) / (rect.width * Screen.width) - 0.5f;
            float v = (pixel.y - rect.y * Screen.height) / (rect.height * Screen.height) - 0.5f;
            Vector3 p = transform.position;
            // The ray always points along +z whatever the camera's rotation, unlike Unity, which
            // follows the camera's facing.
            return new Ray(new Vector3(p.x + u * 2 * orthographicSize * aspect, p.y + v * 2 * orthographicSize, p.z), new Vector3(0, 0, 1));
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 p = transform.position;
            float u = (world.x - p.x) / (2 * orthographicSize * aspect) + 0.5f;
            float v = (world.y - p.y) / (2 * orthographicSize) + 0.5f;
            return new Vector3((rect.x + u * rect.width) * Screen.width, (rect.y + v * rect.height) * Screen.height, world.z - p.z);
        }
    }

    /// <summary>Kept in a text file named by PLAYERPREFS_FILE (default playerprefs.txt), loaded on first use, written by Save.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.txt";

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath).Where(l => l.Contains('=')))
                        values[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue("i:" + key, out var v) && int.TryParse(v, out int i) ? i : defaultValue;
        /// <summary>
        /// Ints and strings are stored under separately prefixed entries, so one key can hold both
        /// at once; in Unity a key holds a single value, and setting it replaces a value of the
        /// other type.
        /// </summary>
        public static void SetInt(string key, int value) => Values["i:" + key] = value.ToString();
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue("s:" + key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) => Values["s:" + key] = value;
        public static bool HasKey(string key) => Values.ContainsKey("i:" + key) || Values.ContainsKey("s:" + key);
        public static void DeleteAll() => Values.Clear();
        public static void Save() => File.WriteAllLines(FilePath, Values.Select(p => p.Key + "=" + p.Value));
    }

    public static class Debug
    {
        public static void Log(object message) => PlayerLoop.Print(message?.ToString());
        public static void LogWarning(object message) => PlayerLoop.Print("Warning: " + message);
        public static void LogError(object message) => PlayerLoop.Print("Error: " + message);
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; }
        public static void OpenURL(string url) => PlayerLoop.Print("OpenURL " + url);

        /// <summary>Saves the preferences and asks the host to end.</summary>
        public static void Quit()
        {
            PlayerPrefs.Save();
            PlayerLoop.Print("Application quit");
            PlayerLoop.QuitRequested = true;
        }
    }

    public static class Handheld
    {
        public static void Vibrate() => PlayerLoop.Print("Handheld vibrate");
        public static void StartActivityIndicator() => PlayerLoop.Print("Activity indicator started");
        public static void StopActivityIndicator() => PlayerLoop.Print("Activity indicator stopped");
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip, float volumeScale = 1) => PlayerLoop.Print("Sound " + clip?.name + (AudioListener.volume == 0 ? " (muted)" : ""));
    }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000;
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1;
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class MultilineAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }
}
