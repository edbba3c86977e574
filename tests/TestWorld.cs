using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Jalvanor.Thylacine.Commons.Managers;
using Jalvanor.Thylacine.Commons.View;
using Play;
using UnityEngine;
using Xunit;

// The engine stand-in and the game's singletons are global: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh engine, fresh game singletons and the test's own folders.</summary>
static class TestWorld
{
    public static string Folder;

    /// <param name="sameFolders">Keeps the folders (and so the saved PlayerPrefs), as a restart of the app would.</param>
    public static void Reset(bool sameFolders = false)
    {
        Engine.Reset();
        if (!sameFolders || Folder == null) Folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Application.persistentDataPath = Path.Combine(Folder, "persistent");
        Application.temporaryCachePath = Path.Combine(Folder, "cache");
        Directory.CreateDirectory(Application.temporaryCachePath);
        ClearStatic(typeof(LPSGameManager), "_singleton");
        ClearStatic(typeof(PlayerPrefs), "_values");
        ClearStatic(typeof(AppManager), "_singleton");
        ClearStatic(typeof(AudioManager), "instance");
        typeof(AudioManager).GetField("sShuttingDown", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        ClearStatic(typeof(LanguageManager), "_singleton");
        ClearStatic(typeof(LanguageManager), "OnChange");
        ClearStatic(typeof(InfoSingleton), "_infoSingleton");
        ClearStatic(typeof(EasyAnalytics), "_instance");
        ClearStatic(typeof(EtceteraAndroidManager), "alertButtonClickedEvent");
        EtceteraAndroid.OpenAlert = null;
        Handheld.LastMovie = null;
        InstControl.sSwapPanels = false;
        ClearStatic(typeof(CachingManager), "_singleton");
        ClearStatic(typeof(SharedCachingManager), "_singleton");
        SharedCachingManager.CurrentDownloads.Clear();
        Application.platform = RuntimePlatform.LinuxPlayer;
        ClearStatic(typeof(CoroutineManagerObject), "coroutineGameObject");
        ClearStatic(typeof(CoroutineManagerObject), "coroutineManagerInstance");
        ClearStatic(typeof(ConnectivityManager), "singleton");
        ClearStatic(typeof(ConnectivityManager), "OnInternetConnectionChange");
        typeof(ConnectivityManager).GetField("connectivityObject", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new GameObject("ConnectivityManager"));
        ClearStatic(typeof(Keyboard), "_instance");
        typeof(Keyboard).GetField("_keyboard", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new GameObject("Keyboard"));
        TouchScreenKeyboard.Current = null;
        foreach (string field in new[] { "_driver", "_touchStart", "_touchUp", "_swipeStart", "_swipe", "_swipeEnd", "_simpleTap" })
        {
            ClearStatic(typeof(EasyTouch), field);
        }
        iPhoneSettings.internetReachability = iPhoneNetworkReachability.NotReachable;
    }

    /// <summary>What the code logs while the action runs.</summary>
    public static string Log(Action action)
    {
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }

    /// <summary>The game as the host starts it: the init scene, which moves on to the start menu.</summary>
    public static void StartGame(int seed = 1)
    {
        Reset();
        UnityEngine.Random.seed = seed;
        Host.Start();
    }

    /// <summary>The game started, then a new two-player game from the start menu.</summary>
    public static void StartTwoPlayerGame(int seed = 1)
    {
        StartGame(seed);
        NewTwoPlayerGame();
    }

    /// <summary>From the start menu: two players pick avatars 1 and 2, then start and wait for the map.</summary>
    public static void NewTwoPlayerGame()
    {
        PickTwoPlayersAndStart();
        Host.Tap("PopupButton");
        Host.Wait(16f);
        Assert.Equal("scene_LPS_game", Application.loadedLevelName);
    }

    /// <summary>From the start menu: two players pick avatars 1 and 2, then start, which shows the popup.</summary>
    public static void PickTwoPlayersAndStart()
    {
        Host.Tap("PlayButton");
        Host.Wait(0.5f);
        Pick("Player1", "Avatar1");
        Pick("Player2", "Avatar2");
        Host.Tap("StartButton");
        Host.Wait(1.6f);
    }

    public static void Pick(string slot, string avatar)
    {
        Assert.True(Host.Tap(slot));
        Host.Wait(2f);
        Assert.True(Host.Tap(avatar));
        Host.Wait(2f);
    }

    /// <summary>Waits out the map's blinking, then taps the first lit room and waits for it.</summary>
    public static ROOM EnterLitRoom()
    {
        Host.Wait(4f);
        LPSLightsView light = UnityEngine.Object.FindObjectsOfType<LPSLightsView>().First(l => l.Active);
        Assert.True(Host.Tap(RoomButton(light._roomType)));
        Host.Wait(1.5f);
        return light._roomType;
    }

    /// <summary>Runs frames until the condition holds, giving background downloads real time.</summary>
    public static void WaitUntil(Func<bool> condition, string what)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(10);
        while (!condition())
        {
            Assert.True(DateTime.UtcNow < end, "timed out waiting for " + what);
            Engine.Step(Engine.FrameTime);
            System.Threading.Thread.Sleep(5);
        }
    }

    /// <summary>A finger on the world point, for the next frame.</summary>
    public static void Touch(Vector3 world, TouchPhase phase, Vector2 delta = default(Vector2))
    {
        Input.AddTouch(new Touch { position = Camera.main.WorldToScreenPoint(world), phase = phase, deltaPosition = delta, deltaTime = Engine.FrameTime });
        Engine.Step(Engine.FrameTime);
    }

    /// <summary>A tap on the world point.</summary>
    public static void TapAt(Vector3 world)
    {
        Touch(world, TouchPhase.Began);
        Touch(world, TouchPhase.Ended);
    }

    /// <summary>A finger dragged from one world point to another over some frames.</summary>
    public static void Drag(Vector3 from, Vector3 to, int steps = 5)
    {
        Touch(from, TouchPhase.Began);
        Vector2 step = ((Vector2)Camera.main.WorldToScreenPoint(to) - (Vector2)Camera.main.WorldToScreenPoint(from)) / steps;
        for (int i = 1; i <= steps; i++) Touch(Vector3.Lerp(from, to, (float)i / steps), TouchPhase.Moved, step);
        Touch(to, TouchPhase.Ended, step);
    }

    /// <summary>The map's button for a room.</summary>
    public static string RoomButton(ROOM room)
    {
        return new[] { "PetShop", "DayCamp", "DaySpa", "Bedroom", "Roof" }[Array.IndexOf(Scenes.PetRooms, room)];
    }

    public static T Get<T>(string name) where T : Component
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    public static void ClearStatic(Type type, string field)
    {
        type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, null);
    }
}
