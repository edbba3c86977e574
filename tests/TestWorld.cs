using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in and the game's singletons are global: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh engine, fresh game singletons and the test's own folders.</summary>
static class TestWorld
{
    public static string Folder;

    public static void Reset()
    {
        Engine.Reset();
        Folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Application.persistentDataPath = Path.Combine(Folder, "persistent");
        Application.temporaryCachePath = Path.Combine(Folder, "cache");
        Directory.CreateDirectory(Application.temporaryCachePath);
        ClearStatic(typeof(LPSGameManager), "_singleton");
        ClearStatic(typeof(PlayerPrefs), "_values");
    }

    public static void ClearStatic(Type type, string field)
    {
        type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, null);
    }
}
