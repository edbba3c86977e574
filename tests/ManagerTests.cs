/*
 * Tests for the shared managers of Jalvanor.Thylacine.Commons: AudioManager, LanguageManager,
 * CachingManager and SharedCachingManager, ConnectivityManager, CoroutineManager, ResourceManager
 * and the library AppManager. Every test first calls TestWorld.Reset or StartGame and then works
 * on the singletons. Time advances only through Engine.Run and Engine.Step, so fades, clip ends
 * and coroutine frames are checked at exact points. Downloads go to local FileServer instances,
 * and the tests wait for their callbacks with TestWorld.WaitUntil. Tests that change statics such
 * as Application.dataPath, the culture or the tk2d platform put them back in finally blocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Jalvanor.Thylacine.Commons.Managers;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The shared managers of Jalvanor.Thylacine.Commons on the engine stand-in.</summary>
public class AudioManagerTests
{
    /// <summary>
    /// Resets the world, then returns the AudioManager singleton each audio test works on.
    /// </summary>
    static AudioManager Audio() { TestWorld.Reset(); return AudioManager.Instance; }

    [Fact]
    public void BackgroundMusicPlaysPausesResumesAndCrossFades()
    {
        AudioManager audio = Audio();
        // Background music is started looping, and the returned source is the one later paused and
        // resumed.
        AudioSource old = audio.PlayBackgroundAudioFromResource("Sounds/lps_loop2");
        Assert.True(old.isPlaying && old.loop);
        audio.PauseBackgroundAudio();
        Assert.False(old.isPlaying);
        audio.ResumeBackgroundAudio();
        Assert.Equal("lps_loop2", audio.CurrentBackgroundClip);

        // For a 2 s cross-fade the new source is the last one added. After 1 s both volumes are
        // about 0.5. After 2.1 s the old source is destroyed and the new one becomes
        // BackgroundPlayer at full volume.
        audio.CrossFadeBackgroundAudioFromResource("Sounds/game_ambient", 2f);
        AudioSource fresh = audio.GetComponents<AudioSource>().Last();
        Engine.Run(1f);
        Assert.Equal(0.5f, old.volume, 1);
        Assert.Equal(0.5f, fresh.volume, 1);
        Engine.Run(1.1f);
        // Uses == null because Unity's equality reports a destroyed object as null.
        Assert.True(old == null);
        Assert.Same(fresh, audio.BackgroundPlayer);
        Assert.Equal(1f, fresh.volume);
        audio.StopBackgroundAudio();
        // After a stop, CurrentBackgroundClip reads as the empty string, not null.
        Assert.Equal(string.Empty, audio.CurrentBackgroundClip);
    }

    [Fact]
    public void EffectsReuseAFreeSourceElseThePoolGrowsAndPrivateOnesAreKept()
    {
        AudioManager audio = Audio();
        AudioSource first = audio.PlayAudioFromResource("Sounds/item");
        // The first source is still playing, so the pool gives out a second one.
        AudioSource second = audio.PlayAudioFromResource("Sounds/item");
        Assert.NotSame(first, second);
        // A run of 0.6 s outlasts the item clip (the callback test shows it ends between 0.4 and
        // 0.6 s), so the first source is free and is reused.
        Engine.Run(0.6f);
        Assert.Same(first, audio.PlayAudioFromResource("Sounds/popup"));

        // A private source is not reused after its clip ends. Two further effects get other
        // sources, and only ReleaseAudioSource returns it to the pool.
        AudioSource kept = audio.PlayPrivateAudioFromResource("Sounds/OVERALL - button tap");
        Engine.Run(0.6f);
        Assert.False(kept.isPlaying);
        Assert.NotSame(kept, audio.PlayAudioFromResource("Sounds/item"));
        Assert.NotSame(kept, audio.PlayAudioFromResource("Sounds/item"));
        audio.ReleaseAudioSource(kept);
        Assert.Same(kept, audio.PlayAudioFromResource("Sounds/item"));
    }

    [Fact]
    public void StopCallbackFiresWhenTheClipEndsButNotAfterAManualStop()
    {
        AudioManager audio = Audio();
        int ended = 0;
        // The callback has not fired at 0.4 s and fires exactly once by 0.6 s, when the clip ends.
        audio.PlayAudioFromResource("Sounds/item", () => ended++);
        Engine.Run(0.4f);
        Assert.Equal(0, ended);
        Engine.Run(0.2f);
        Assert.Equal(1, ended);

        AudioSource stopped = audio.PlayAudioFromResource("Sounds/item", () => ended++);
        // StopAudio stops the source without running its callback, so the count stays at 1.
        audio.StopAudio(stopped);
        Engine.Run(1f);
        Assert.Equal(1, ended);
    }

    [Fact]
    public void RandomClipMuteAndMissingClips()
    {
        AudioManager audio = Audio();
        // The seed makes the random pick repeatable. The assertion only requires the clip to be
        // one of the files in Resources/Sounds.
        UnityEngine.Random.seed = 3;
        AudioSource random = audio.PlayRandomAudioFromFolder("Sounds");
        Assert.Contains(random.clip.name, Directory.GetFiles(Path.Combine(Application.dataPath, "Resources/Sounds")).Select(Path.GetFileNameWithoutExtension));

        // Setting Mute mutes sources already playing, including the background player, and sources
        // started later. Unmute undoes it.
        audio.Mute = true;
        Assert.True(random.mute && audio.BackgroundPlayer.mute);
        Assert.True(audio.PlayAudioFromResource("Sounds/item").mute);
        audio.Unmute();
        Assert.False(random.mute);

        AudioSource missing = null;
        // A missing clip returns null and logs the warning text checked below instead of throwing.
        // A folder with no clips also returns null.
        string log = TestWorld.Log(() => missing = audio.PlayAudioFromResource("Sounds/none"));
        Assert.Null(missing);
        Assert.Contains("Warning: AudioManager::PlayAudioFromResource - audio resource 'Sounds/none' not found.", log);
        Assert.Null(audio.PlayRandomAudioFromFolder("Nothing"));
    }
}

public class LanguageManagerTests
{
    [Fact]
    public void LocalesLoadAndGetValueFallsBackToTheKeyAndFormats()
    {
        TestWorld.Reset();
        LanguageManager lang = LanguageManager.Singleton;
        Assert.Contains("en_gb", lang.Locales);
        // The shipped en_gb values are present straight after reset.
        Assert.Equal("Yes", lang.GetValue("msgYes"));
        Assert.Equal("Mar", lang.GetValue("general.date.month.march"));
        // An unknown key comes back unchanged as its own value.
        Assert.Equal("no.such.key", lang.GetValue("no.such.key"));

        lang.LoadLocale("{\"locale\":\"en_gb\",\"localisation\":{\"greeting\":\"Hello {0}, {1}\"}}");
        // The locale name is matched case-insensitively, so EN_GB merges into en_gb. Loading adds
        // or overrides keys; msgNo keeps its shipped value.
        lang.LoadLocale("{\"locale\":\"EN_GB\",\"localisation\":{\"msgYes\":\"Yes!\"}}");
        // The arguments fill {0} and {1} in order.
        Assert.Equal("Hello Ann, hi", lang.GetValue("greeting", new[] { "Ann", "hi" }));
        Assert.Equal("Yes!", lang.GetValue("msgYes"));
        Assert.Equal("No", lang.GetValue("msgNo"));
    }

    [Fact]
    public void LocaleFallsBackToItsLanguageSavesTheChoiceAndFiresOnChange()
    {
        TestWorld.Reset();
        LanguageManager lang = LanguageManager.Singleton;
        lang.LoadLocale("{\"locale\":\"nl\",\"localisation\":{\"msgYes\":\"Ja\"}}");
        int changes = 0;
        // OnChange is static, so the handler counts every change made through any manager.
        LanguageManager.OnChange += () => changes++;

        // nl_BE is not loaded, so it falls back to its language part, nl. The choice is saved
        // under LanguageManagerSavedLanguage and OnChange fires once.
        lang.DefaultLocale = "nl_BE";
        Assert.Equal("nl", lang.DefaultLocale);
        Assert.Equal("Ja", lang.GetValue("msgYes"));
        Assert.Equal("nl", PlayerPrefs.GetString("LanguageManagerSavedLanguage"));
        Assert.Equal(1, changes);

        // fr_FR has neither a locale nor a language match, so the default and the change count
        // stay as they were.
        lang.DefaultLocale = "fr_FR";
        Assert.Equal("nl", lang.DefaultLocale);
        Assert.Equal(1, changes);

        // The next start, with nl among the shipped locales, comes back to the choice.
        string data = Application.dataPath;
        try
        {
            Application.dataPath = Path.Combine(TestWorld.Folder, "data");
            Directory.CreateDirectory(Path.Combine(Application.dataPath, "Resources", "Localisation"));
            // Ships an nl.json under the temporary Resources/Localisation folder so nl exists on
            // the next start.
            File.WriteAllText(Path.Combine(Application.dataPath, "Resources", "Localisation", "nl.json"), "{\"locale\":\"nl\",\"localisation\":{\"msgYes\":\"Ja\"}}");
            // After this reset the manager returns to nl, found from the saved preference and the
            // shipped file.
            TestWorld.Reset(true);
            Assert.Equal("nl", LanguageManager.Singleton.DefaultLocale);
        }
        finally
        {
            Application.dataPath = data;
        }
    }

    [Fact]
    public void DeviceLocaleComesFromTheAndroidLocale()
    {
        TestWorld.Reset();
        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            // With culture en-GB on Android, DeviceLocale is en_GB, split at the underscore into
            // language and country. DefaultLocale is the lowercase en_gb.
            CultureInfo.CurrentCulture = new CultureInfo("en-GB");
            Application.platform = RuntimePlatform.Android;
            Assert.Equal("en_GB", LanguageManager.Singleton.DeviceLocale);
            Assert.Equal("en", LanguageManager.Singleton.DeviceLanguage);
            Assert.Equal("GB", LanguageManager.Singleton.DeviceCountry);
            Assert.Equal("en_gb", LanguageManager.Singleton.DefaultLocale);

            // Elsewhere there is no Java locale: the current locale stands.
            TestWorld.Reset();
            // After the reset the platform is no longer Android, and DeviceLocale reads en_gb.
            Assert.Equal("en_gb", LanguageManager.Singleton.DeviceLocale);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void WriteMissingLocalesToFileWritesTheAskedForKeys()
    {
        TestWorld.Reset();
        LanguageManager lang = LanguageManager.Singleton;
        lang.LoadLocale("{\"locale\":\"nl\",\"localisation\":{\"msgYes\":\"Ja\"}}");
        // Only keys asked for through GetValue are written, including keys that have no value in
        // any locale.
        lang.GetValue("msgYes");
        lang.GetValue("missing.key");
        lang.WriteMissingLocalesToFile();

        string[] lines = File.ReadAllLines(Path.Combine(Application.persistentDataPath, "missing_locales.txt"));
        // The header lists one column per loaded locale, here en_gb then nl. Each row holds the
        // key's value in each locale, left empty when absent.
        Assert.Equal("#type;meta;Key;en_gb;nl;", lines[0]);
        Assert.Contains("string;;msgYes;Yes;Ja;", lines);
        Assert.Contains("string;;missing.key;;;", lines);
    }
}

public class CachingManagerTests
{
    [Fact]
    public void DownloadsAreCachedByTypeAndAPositiveVersionReadsTheCache()
    {
        TestWorld.Reset();
        using (FileServer server = new FileServer())
        {
            server.Files["a.txt"] = Encoding.UTF8.GetBytes("text one");
            server.Files["b.png"] = new byte[] { 1, 2, 3 };
            server.Files["c.wav"] = new byte[] { 4, 5 };
            CachingManager caching = CachingManager.Singleton;
            List<string> paths = new List<string>();
            // Each call names a URL, a version and a type. The callback receives the WWW and the
            // local path it was cached to.
            caching.LoadFromCacheOrDownload(server.Root + "a.txt", 2, CachingType.TEXTASSET, null, (www, path) => paths.Add(path));
            caching.LoadFromCacheOrDownload(server.Root + "b.png", 2, CachingType.TEXTURE, null, (www, path) => paths.Add(path));
            caching.LoadFromCacheOrDownload(server.Root + "c.wav", 2, CachingType.AUDIO, null, (www, path) => paths.Add(path));
            TestWorld.WaitUntil(() => paths.Count == 3, "the downloads");
            Assert.Equal("text one", File.ReadAllText(caching.GetHashedCachePath(server.Root + "a.txt", 2)));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(caching.GetHashedCachePath(server.Root + "b.png", 2)));
            // The audio cache path keeps the .wav extension.
            Assert.EndsWith(".wav", paths.Single(p => p.Contains(".wav")));

            // The server content changes, but version 2 is positive and already cached, so the
            // callback still reads the cached text one.
            server.Files["a.txt"] = Encoding.UTF8.GetBytes("text two");
            string text = null;
            caching.LoadFromCacheOrDownload(server.Root + "a.txt", 2, CachingType.TEXTASSET, null, (www, path) => text = www.text);
            TestWorld.WaitUntil(() => text != null, "the cached copy");
            Assert.Equal("text one", text);
        }
    }

    [Fact]
    public void VersionZeroAlwaysDownloadsANegativeOneNeverCachesAndFailuresGiveNull()
    {
        TestWorld.Reset();
        using (FileServer server = new FileServer())
        {
            CachingManager caching = CachingManager.Singleton;
            server.Files["v.txt"] = Encoding.UTF8.GetBytes("one");
            string text = null;
            // Version 0 downloads again on every call, so the second call sees the new content.
            caching.LoadFromCacheOrDownload(server.Root + "v.txt", 0, CachingType.TEXTASSET, null, (www, path) => text = www.text);
            TestWorld.WaitUntil(() => text == "one", "the first download");
            server.Files["v.txt"] = Encoding.UTF8.GetBytes("two");
            caching.LoadFromCacheOrDownload(server.Root + "v.txt", 0, CachingType.TEXTASSET, null, (www, path) => text = www.text);
            TestWorld.WaitUntil(() => text == "two", "the second download");

            bool done = false;
            // Version −1 downloads and calls back but stores nothing in the cache.
            caching.LoadFromCacheOrDownload(server.Root + "v.txt", -1, CachingType.VIDEO, null, (www, path) => done = true);
            TestWorld.WaitUntil(() => done, "the uncached download");
            Assert.False(caching.DoesFileExistInCache(server.Root + "v.txt", -1));

            WWW failed = null;
            string failedPath = null;
            // A 404 gives the callback a null WWW and an empty path.
            caching.LoadFromCacheOrDownload(server.Root + "missing.txt", 1, CachingType.TEXTASSET, null, (www, path) => { failed = www; failedPath = path; });
            TestWorld.WaitUntil(() => failedPath != null, "the failed download");
            Assert.Null(failed);
            Assert.Equal(string.Empty, failedPath);
        }
    }

    [Fact]
    public void AssetBundlesGoThroughTheEnginesCache()
    {
        TestWorld.Reset();
        using (FileServer server = new FileServer())
        {
            server.Files["bundle"] = new byte[] { 9, 8, 7 };
            WWW result = null;
            string resultPath = null;
            // Asset bundles are loaded through the engine's own cache. The path is empty and
            // nothing is written to temporaryCachePath.
            CachingManager.Singleton.LoadFromCacheOrDownload(server.Root + "bundle", 1, CachingType.ASSETBUNDLE, null, (www, path) => { result = www; resultPath = path; });
            TestWorld.WaitUntil(() => result != null, "the bundle");
            Assert.Equal(new byte[] { 9, 8, 7 }, result.assetBundle.bytes);
            Assert.Equal(string.Empty, resultPath);
            Assert.Empty(Directory.GetFiles(Application.temporaryCachePath));
        }
    }

    [Fact]
    public void SharedDownloadsAreOnePerUrlAndVersionStoredWhereCachingManagerLooks()
    {
        TestWorld.Reset();
        using (FileServer server = new FileServer())
        {
            server.Files["s.mp4"] = new byte[] { 1, 2 };
            SharedCachingManager shared = SharedCachingManager.Singleton;
            DownloadObject first = shared.LoadFromCacheOrDownload(server.Root + "s.mp4", 3, SharedCachingType.VIDEO);
            // Requests are keyed by URL and version: the same pair returns the same
            // DownloadObject, while another version starts a new one.
            Assert.Same(first, shared.LoadFromCacheOrDownload(server.Root + "s.mp4", 3, SharedCachingType.VIDEO));
            Assert.NotSame(first, shared.LoadFromCacheOrDownload(server.Root + "s.mp4", 4, SharedCachingType.VIDEO));
            TestWorld.WaitUntil(() => first.IsDone, "the shared download");
            Assert.Null(first.Error);
            // Shared downloads hash to the same path as CachingManager, so either manager finds
            // the other's files.
            Assert.Equal(CachingManager.Singleton.GetHashedCachePath(server.Root + "s.mp4", 3), SharedCachingManager.GetHashedCachePath(server.Root + "s.mp4", 3));
            Assert.True(SharedCachingManager.DoesFileExistInCache(server.Root + "s.mp4", 3));

            // Stopping a finished download only removes its entry from CurrentDownloads, which is
            // keyed by hashed path.
            shared.StopDownload(server.Root + "s.mp4", 3);
            Assert.False(SharedCachingManager.CurrentDownloads.ContainsKey(SharedCachingManager.GetHashedCachePath(server.Root + "s.mp4", 3)));
            DownloadObject stopped = shared.LoadFromCacheOrDownload(server.Root + "t.mp4", 1, SharedCachingType.VIDEO);
            // Stopping before any frame has run marks the download with the error stopped after
            // one step and leaves no file behind.
            shared.StopDownload(server.Root + "t.mp4", 1);
            Engine.Step(Engine.FrameTime);
            Assert.Equal("stopped", stopped.Error);
            Assert.False(SharedCachingManager.DoesFileExistInCache(server.Root + "t.mp4", 1));
        }
    }
}

public class ConnectivityManagerTests
{
    /// <summary>
    /// Resets the world, then blocks up to 10 s for the first OnInternetConnectionChange report and
    /// returns its value. The second Init with an unused port is called so the asserted result
    /// shows the first URL is the one checked.
    /// </summary>
    static bool? Check(string url)
    {
        TestWorld.Reset();
        bool? result = null;
        using (ManualResetEventSlim reported = new ManualResetEventSlim())
        {
            // The reset event lets the test block until the report arrives, wherever it is raised.
            ConnectivityManager.OnInternetConnectionChange += connected => { result = connected; reported.Set(); };
            ConnectivityManager.Singleton.Init(url);
            ConnectivityManager.Singleton.Init("http://127.0.0.1:1/ignored");
            ConnectivityManager.Singleton.CheckForInternetConnectionAsync();
            Assert.True(reported.Wait(TimeSpan.FromSeconds(10)));
        }
        return result;
    }

    [Fact]
    public void CheckReportsAConnectionOrNone()
    {
        using (FileServer server = new FileServer())
        {
            server.Files["ping"] = new byte[] { 1 };
            Assert.True(Check(server.Root + "ping"));
            Assert.True(ConnectivityManager.Singleton.HasInternetConnection);
        }

        // Checking a loopback port with no listener reports false.
        TcpProbe closed = new TcpProbe();
        Assert.False(Check("http://127.0.0.1:" + closed.Port + "/"));
    }

    [Fact]
    public void ForcedOfflineSticks()
    {
        using (FileServer server = new FileServer())
        {
            server.Files["ping"] = new byte[] { 1 };
            TestWorld.Reset();
            // Offline mode is forced before Init, so the check reports false even though the
            // server answers, and ForcedOffline stays set.
            ConnectivityManager.Singleton.ForceOfflineMode();
            bool? result = null;
            using (ManualResetEventSlim reported = new ManualResetEventSlim())
            {
                ConnectivityManager.OnInternetConnectionChange += connected => { result = connected; reported.Set(); };
                ConnectivityManager.Singleton.Init(server.Root + "ping");
                ConnectivityManager.Singleton.CheckForInternetConnectionAsync();
                Assert.True(reported.Wait(TimeSpan.FromSeconds(10)));
            }
            Assert.False(result);
            Assert.True(ConnectivityManager.Singleton.ForcedOffline);
        }
    }

    /// <summary>A port on 127.0.0.1 that nothing listens on.</summary>
    sealed class TcpProbe
    {
        public readonly int Port;
        public TcpProbe()
        {
            // Port 0 makes the OS pick a free port. The listener is stopped straight after reading
            // the port, so nothing answers there.
            System.Net.Sockets.TcpListener l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            Port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
        }
    }
}

public class CoroutineManagerTests
{
    /// <summary>
    /// Logs name plus the step index and yields once per step. It then yields the nested routine,
    /// if any, and logs done only after that routine finishes.
    /// </summary>
    static IEnumerator Count(List<string> log, string name, int steps, IEnumerator nested = null)
    {
        for (int i = 0; i < steps; i++)
        {
            log.Add(name + i);
            yield return null;
        }
        if (nested != null) yield return nested;
        log.Add(name + " done");
    }

    [Fact]
    public void RoutinesAdvanceOnceAFrameNestedOnesFirstAndStoppedOnesStop()
    {
        TestWorld.Reset();
        List<string> log = new List<string>();
        CoroutineManager manager = CoroutineManager.Instance;
        // Routine a has one step of its own and then runs the nested routine n for two steps.
        manager.StartRoutine(Count(log, "a", 1, Count(log, "n", 2)));
        IEnumerator stopped = manager.StartRoutine(Count(log, "s", 5));
        Engine.Step(Engine.FrameTime);
        // After the first frame, s has logged its first step before a logs its own.
        Assert.Equal(new[] { "s0", "a0" }, log);

        // StopRoutine returns true for a running routine, and s logs nothing more.
        Assert.True(manager.StopRoutine(stopped));
        for (int i = 0; i < 5; i++) Engine.Step(Engine.FrameTime);
        // Trace over the next frames: n0, n1, n done, then a done, so the nested routine finishes
        // before its parent resumes. No routines remain afterwards.
        Assert.Equal(new[] { "s0", "a0", "n0", "n1", "n done", "a done" }, log);
        Assert.Equal(0, manager.Count);
    }

    [Fact]
    public void ItKeepsToOneHostObject()
    {
        TestWorld.Reset();
        CoroutineManager manager = CoroutineManager.Instance;
        GameObject other = new GameObject("Other");
        // A second host component is destroyed on the next frame, leaving a single
        // CoroutineManagerObject and the same Instance.
        other.AddComponent<CoroutineManagerObject>();
        Engine.Step(Engine.FrameTime);
        Assert.True(other == null);
        Assert.Single(Object.FindObjectsOfType<CoroutineManagerObject>());
        Assert.Same(manager, CoroutineManager.Instance);
    }
}

public class ResourceManagerTests
{
    [Fact]
    public void SpritesComeFromTexturesWithTheRetinaImageWhenAsked()
    {
        TestWorld.Reset();
        ResourceManager.Initialize(1, 1024);
        // The .png extension is dropped from the sprite name. The sprite is 0.5 world units wide
        // after Initialize(1, 1024).
        GameObject sprite = ResourceManager.GetTk2SpriteFromResources("Images/appplay_pet.png");
        Assert.Equal("appplay_pet", sprite.GetComponent<tk2dSprite>().CurrentSprite.name);
        Assert.Equal(0.5f, sprite.renderer.bounds.size.x, 4);

        // With the retina flag the @2x image is used if it exists, at the same world width. The
        // LowerLeft anchor puts the centre at half that width, 0.25.
        GameObject retina = ResourceManager.GetTk2SpriteFromResources("Images/appplay_pet", tk2dBaseSprite.Anchor.LowerLeft, tk2dSpriteCollectionSize.Explicit(1, 1024), true);
        Assert.Equal("appplay_pet@2x", retina.GetComponent<tk2dSprite>().CurrentSprite.name);
        Assert.Equal(0.5f, retina.renderer.bounds.size.x, 4);
        Assert.Equal(0.25f, retina.renderer.bounds.center.x, 4);

        // When no @2x image exists, the plain image is used.
        GameObject plain = ResourceManager.GetTk2SpriteFromResources("Images/appplay_card", tk2dBaseSprite.Anchor.MiddleCenter, tk2dSpriteCollectionSize.Explicit(1, 1024), true);
        Assert.Equal("appplay_card", plain.GetComponent<tk2dSprite>().CurrentSprite.name);
    }

    [Fact]
    public void ItThrowsBeforeInitializeAndForAMissingResource()
    {
        TestWorld.Reset();
        // After Initialize(0, 0), loading a sprite throws. A missing resource also throws, with
        // the path minus its extension in the message.
        ResourceManager.Initialize(0, 0);
        Assert.Throws<Exception>(() => ResourceManager.GetTk2SpriteFromResources("Images/appplay_pet"));
        ResourceManager.Initialize(1, 1024);
        Exception e = Assert.Throws<Exception>(() => ResourceManager.GetTk2SpriteFromResources("Images/none.png"));
        Assert.Contains("Images/none", e.Message);
    }
}

public class LibraryAppManagerTests
{
    /// <summary>The library's AppManager is abstract: its callers subclass it.</summary>
    class App : Jalvanor.Thylacine.Commons.Managers.AppManager { }

    [Fact]
    public void SceneHistoryStepsBackAndReloads()
    {
        TestWorld.StartGame();
        // A fresh App reports the start menu as both current and previous scene until history is
        // reset.
        App app = new App();
        Assert.Equal("scene_LPS_start_menu", app.CurrentScene);
        Assert.Equal("scene_LPS_start_menu", app.PreviousScene);
        app.ResetSceneHistory("scene_LPS_start_menu");
        app.LoadScene("scene_LPS_characterSelect");
        // A frame is stepped after each load so the scene change takes effect before the next
        // call.
        Engine.Step(Engine.FrameTime);
        app.LoadScene("scene_LPS_shake");
        Engine.Step(Engine.FrameTime);
        Assert.Equal("scene_LPS_characterSelect", app.PreviousScene);

        app.LoadPreviousScene();
        Engine.Step(Engine.FrameTime);
        Assert.Equal("scene_LPS_characterSelect", Application.loadedLevelName);
        Assert.Equal("scene_LPS_characterSelect", app.CurrentScene);
        // Two back steps in one frame still land on the start menu after a single step.
        app.LoadPreviousScene();
        app.LoadPreviousScene();
        Engine.Step(Engine.FrameTime);
        Assert.Equal("scene_LPS_start_menu", Application.loadedLevelName);

        // An object from the loaded scene shows the reload: it is destroyed, and the scene name
        // stays the same.
        GameObject marker = GameObject.Find("PlayButton");
        app.ReloadScene();
        Engine.Step(Engine.FrameTime);
        Assert.True(marker == null);
        Assert.Equal("scene_LPS_start_menu", Application.loadedLevelName);
        Assert.Equal("scene_LPS_start_menu", app.CurrentScene);
    }

    [Fact]
    public void RetinaTurnsOnForThe2xPlatform()
    {
        TestWorld.Reset();
        // _retina is private and static, so it is read by reflection here to be cleared in the
        // finally block.
        FieldInfo retina = typeof(Jalvanor.Thylacine.Commons.Managers.AppManager).GetField("_retina", BindingFlags.Static | BindingFlags.NonPublic);
        try
        {
            // Under the 1x platform, Init leaves Retina off.
            new App().Init(1, 1024);
            Assert.False(Jalvanor.Thylacine.Commons.Managers.AppManager.Retina);
            // The 2x platform turns on Retina and ResourceManager.USE_RETINA, and sets ORTHO_SIZE
            // to 2.
            tk2dSystem.CurrentPlatform = "2x";
            App app = new App();
            app.Init(2, 2048);
            Assert.True(Jalvanor.Thylacine.Commons.Managers.AppManager.Retina && ResourceManager.USE_RETINA);
            Assert.Equal(2, ResourceManager.ORTHO_SIZE);
            // A later Init with 3 leaves ORTHO_SIZE at 2.
            app.Init(3, 3072);
            Assert.Equal(2, ResourceManager.ORTHO_SIZE);
        }
        finally
        {
            // Restores the platform and both retina flags so later tests start from 1x without
            // retina.
            tk2dSystem.CurrentPlatform = "1x";
            retina.SetValue(null, false);
            ResourceManager.USE_RETINA = false;
        }
    }
}
