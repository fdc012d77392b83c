// Test helpers: each test starts the game as the example does, on a fresh engine and fresh prefs,
// and fails if a script threw.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Game : IDisposable
{
    protected Game()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "test-playerprefs.txt"));
        PlayerLoop.Clear();
        NotificationManager.ClearEvents();
        PlayerPrefs.DeleteAll();
        PopUpManager.isPopupShown = false;
        IPhoneXOptimizations.isiPhoneX = false;
        DOTween.defaultTimeScaleIndependent = false;
        Advertisement.NextResult = ShowResult.Finished;
        Screen.SetResolution(1080, 1920, true);
    }

    /// <summary>Loads the scene and runs its first frame, as the example starts.</summary>
    protected static void Start()
    {
        PlayerLoop.LoadScene(Scene.Build);
        PlayerLoop.Step();
    }

    /// <summary>Starts on a later try (no tutorial) and plays.</summary>
    protected static void PlayLaterTry()
    {
        PlayerPrefs.SetInt("TryCount", 1);
        Start();
        Do("click Play");
        Wait(1);
    }

    /// <summary>Quits and starts again on the saved prefs, as a second start of the example does.</summary>
    protected static void StartAgain()
    {
        PlayerLoop.Clear();
        NotificationManager.ClearEvents();
        PopUpManager.isPopupShown = false;
        Start();
    }

    /// <summary>One typed command of the example, then its frame.</summary>
    protected static void Do(string line)
    {
        Assert.True(Program.Run(line.Split(' ')), line);
        PlayerLoop.Step();
    }

    protected static GameObject Find(string name) => Scene.Find(name);
    protected static T Get<T>(string name) => Scene.Find(name).GetComponent<T>();
    protected static HexagonController Ball => Get<HexagonController>("Ball");
    protected static void Wait(float seconds) => PlayerLoop.Run(seconds);
    protected static int Count(string line) => PlayerLoop.Log.Count(l => l == line);
    protected static bool Printed(string text) => PlayerLoop.Log.Any(l => l.Contains(text));

    /// <summary>The first block of the tower that is still standing.</summary>
    protected static GameObject FirstBlock() => UnityEngine.Object.FindObjectsOfType<BlockData>()[0].gameObject;

    protected static void Tap(GameObject target)
    {
        Input.Tap(Camera.main.WorldToScreenPoint(target.transform.position));
        PlayerLoop.Step();
    }

    protected static void Touch(GameObject a, GameObject b, float speed = 0)
    {
        PlayerLoop.Contact(a.GetComponent<Collider2D>(), b.GetComponent<Collider2D>(), new Vector2(0, -speed));
        PlayerLoop.Step();
    }

    /// <summary>A copy of the scene's portal prefab below the ball, as the tower places them.</summary>
    protected static GameObject NewPortal() =>
        UnityEngine.Object.Instantiate(Field<GameObject>(Ball, "portalPrefab"), new Vector3(2, -3), Quaternion.identity, Find("TowerParts").transform);

    protected static T Field<T>(object target, string name)
    {
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (field != null) return (T)field.GetValue(target);
        }
        throw new ArgumentException(name);
    }

    protected static object Call(object target, string method, params object[] args) =>
        target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);

    public void Dispose() => Assert.Empty(PlayerLoop.Exceptions);
}
