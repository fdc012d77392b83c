// Test helpers: each test starts the game as the example does, on a fresh engine and fresh prefs.
using System;
using System.IO;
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
    protected void Start()
    {
        PlayerLoop.LoadScene(Scene.Build);
        PlayerLoop.Step();
    }

    protected static GameObject Find(string name) => Scene.Find(name);
    protected static T Get<T>(string name) => Scene.Find(name).GetComponent<T>();
    protected static void Command(string line) => Program.Run(line.Split(' '));

    protected static void Do(string line)
    {
        Command(line);
        PlayerLoop.Step();
    }

    protected static bool Printed(string text) => PlayerLoop.Log.Exists(l => l.Contains(text));

    public void Dispose() => Assert.Empty(PlayerLoop.Exceptions);
}
