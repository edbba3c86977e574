// Stand-in for the Unity engine: the application and its files (paths, PlayerPrefs, Resources,
// WWW, caching), audio, input, the log and random numbers, and the phone-only parts (movies,
// reachability, the Android locale, the on-screen keyboard) as device stand-ins. See README.md.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }

    public static class Application
    {
        internal static string _loadedLevelName = "";
        internal static int _loadedLevel = -1;

        static string _persistentDataPath = Path.Combine(Path.GetTempPath(), "game-persistent");
        static string _temporaryCachePath = Path.Combine(Path.GetTempPath(), "game-cache");

        /// <summary>
        /// A writable field here, whereas Unity's Application.dataPath is read-only. It defaults to
        /// the program's base folder, and Resources are read from the Resources folder under it.
        /// </summary>
        public static string dataPath = AppContext.BaseDirectory.TrimEnd('/', '\\');

        /// <summary>Settable by the host or a test; the folder is made when first asked for.</summary>
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(_persistentDataPath); return _persistentDataPath; }
            set { _persistentDataPath = value; }
        }

        public static string temporaryCachePath
        {
            get { Directory.CreateDirectory(_temporaryCachePath); return _temporaryCachePath; }
            set { _temporaryCachePath = value; }
        }
        /// <summary>
        /// platform is a writable field that defaults to LinuxPlayer, and isEditor and isPlaying
        /// are fixed values. In Unity all three are read-only and report the running player.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static string loadedLevelName { get { return _loadedLevelName; } }
        public static int loadedLevel { get { return _loadedLevel; } }

        public static void LoadLevel(string name) { Engine.RequestLoad(name); }
        public static void LoadLevel(int index) { Engine.RequestLoad(Engine.SceneName(index)); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> _values;
        static string _file;

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (_values == null || _file != file)
                {
                    _file = file;
                    _values = File.Exists(file)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file))
                        : new Dictionary<string, JsonElement>();
                }
                return _values;
            }
        }

        /// <summary>
        /// Every set, delete and clear rewrites the whole dictionary to PlayerPrefs.json under
        /// persistentDataPath at once. Unity keeps the values in its own store and writes them on
        /// Save or on quit.
        /// </summary>
        static void Set(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); Save(); }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { JsonElement e; return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? e.GetInt32() : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { JsonElement e; return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { JsonElement e; return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }

        public static void Save()
        {
            string json = JsonSerializer.Serialize(Values);
            File.WriteAllText(_file, json);
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] _bytes;
        public TextAsset(string name, byte[] bytes) { this.name = name; _bytes = bytes; }
        public string text { get { return Encoding.UTF8.GetString(_bytes).TrimStart('\uFEFF'); } }
        public byte[] bytes { get { return _bytes; } }
    }

    public class AudioClip : Object
    {
        public float length;
        public AudioClip(string name, float length) { this.name = name; this.length = length; }

        /// <summary>The clip's length from a WAV header: data bytes over bytes a second.</summary>
        internal static AudioClip FromWav(string name, byte[] data)
        {
            float length = 0;
            if (data.Length >= 44 && Encoding.ASCII.GetString(data, 0, 4) == "RIFF")
            {
                int byteRate = BitConverter.ToInt32(data, 28);
                for (int i = 12; i + 8 <= data.Length;)
                {
                    string id = Encoding.ASCII.GetString(data, i, 4);
                    int size = BitConverter.ToInt32(data, i + 4);
                    if (id == "data") { length = byteRate > 0 ? (float)size / byteRate : 0; break; }
                    i += 8 + size + (size & 1);
                }
            }
            return new AudioClip(name, length);
        }
    }

    public static class Resources
    {
        static Object LoadFile(string file)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            byte[] data = File.ReadAllBytes(file);
            // Only .wav and .png files get their own types. Any other file loads as a TextAsset of
            // its raw bytes, other audio formats included.
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".wav": return AudioClip.FromWav(name, data);
                case ".png":
                    Texture2D tex = new Texture2D(0, 0) { name = name };
                    tex.LoadImage(data);
                    return tex;
                default: return new TextAsset(name, data);
            }
        }

        static string Root { get { return Path.Combine(Application.dataPath, "Resources"); } }

        public static Object Load(string path)
        {
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            string file = Directory.GetFiles(dir).OrderBy(f => f)
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path));
            return file == null ? null : LoadFile(file);
        }

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
        public static Object Load(string path, Type type) { Object o = Load(path); return type.IsInstanceOfType(o) ? o : null; }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f)
                .Select(LoadFile).OfType<T>().ToArray();
        }

        /// <summary>
        /// Does nothing here, unlike Unity, which unloads assets that are no longer referenced and
        /// returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    public class AssetBundle : Object
    {
        public byte[] bytes;
    }

    public static class Caching
    {
        /// <summary>
        /// Always true in this stub.
        /// </summary>
        public static bool ready = true;
    }

    /// <summary>
    /// Downloads file:// and http:// urls in the background. Each frame waits (a few seconds at
    /// most) for the downloads under way, so loopback downloads land within the frame.
    /// </summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient _http = new HttpClient();
        static readonly List<Task> _pending = new List<Task>();
        readonly Task<byte[]> _task;
        readonly bool _bundle;

        public WWW(string url) : this(url, false) { }

        WWW(string url, bool bundle)
        {
            this.url = url;
            _bundle = bundle;
            if (url.StartsWith("file://")) _task = Task.Run(() => File.ReadAllBytes(url.Substring(7)));
            else _task = _http.GetByteArrayAsync(url);
            lock (_pending) _pending.Add(_task);
        }

        internal static void Settle()
        {
            Task[] pending;
            lock (_pending)
            {
                pending = _pending.ToArray();
                _pending.Clear();
            }
            try
            {
                Task.WaitAll(pending, TimeSpan.FromSeconds(5));
            }
            catch (AggregateException)
            {
                // A failed download reports through its error.
            }
        }

        /// <summary>
        /// The version is ignored and nothing is cached, unlike Unity, which keeps downloaded
        /// bundles by version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url, true); }

        public string url { get; private set; }
        public bool isDone { get { return _task.IsCompleted; } }
        /// <summary>
        /// Jumps from 0 to 1 here, unlike Unity, which reports fractions while a download runs.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }

        public string error
        {
            get
            {
                if (!isDone || _task.Status == TaskStatus.RanToCompletion) return null;
                Exception e = _task.Exception == null ? null : _task.Exception.GetBaseException();
                return e == null ? "aborted" : e.Message;
            }
        }

        public byte[] bytes { get { return error == null && isDone ? _task.Result : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(0, 0);
                t.LoadImage(bytes);
                return t;
            }
        }

        public AssetBundle assetBundle { get { return _bundle && error == null ? new AssetBundle { bytes = bytes } : null; } }

        /// <summary>
        /// Does nothing here, whereas disposing a Unity WWW aborts a download that is still
        /// running.
        /// </summary>
        public void Dispose() { }
    }

    public class AudioSource : Behaviour
    {
        static readonly List<AudioSource> _playing = new List<AudioSource>();
        [SerializeField] private AudioClip m_Clip;
        public float volume = 1f;
        public float panLevel = 1f;
        public bool mute;
        public bool loop;
        bool _playing_, _paused;
        float _time;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public bool isPlaying { get { return _playing_ && !_paused; } }
        public float time { get { return _time; } set { _time = value; } }

        public void Play()
        {
            _time = 0;
            _paused = false;
            _playing_ = m_Clip != null;
            if (_playing_ && !_playing.Contains(this)) _playing.Add(this);
        }

        public void Stop() { _playing_ = false; _paused = false; _playing.Remove(this); }
        public void Pause() { _paused = true; }

        /// <summary>What plays now: the host's show and the tests read it.</summary>
        public static AudioSource[] Playing { get { return _playing.Where(s => !s._destroyed && s.isPlaying).ToArray(); } }

        internal static void Advance(float dt)
        {
            foreach (AudioSource s in _playing.ToArray())
            {
                if (s._destroyed) { _playing.Remove(s); continue; }
                if (s._paused) continue;
                s._time += dt;
                if (s._time >= s.m_Clip.length)
                {
                    if (s.loop && s.m_Clip.length > 0) s._time %= s.m_Clip.length;
                    else s.Stop();
                }
            }
        }

        internal static void Reset() { _playing.Clear(); }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
        public float deltaTime;
        public TouchPhase phase;
    }

    /// <summary>Touches and the mouse position that the host or a test sets for the next frame.</summary>
    public static class Input
    {
        static readonly List<Touch> _next = new List<Touch>();
        static Touch[] _touches = new Touch[0];

        /// <summary>
        /// A settable field here, whereas Unity's Input.mousePosition is read-only. AddTouch also
        /// moves it to the touch's position.
        /// </summary>
        public static Vector3 mousePosition;

        /// <summary>Adds a touch for the next frame.</summary>
        public static void AddTouch(Touch touch)
        {
            _next.Add(touch);
            mousePosition = touch.position;
        }

        internal static void BeginFrame()
        {
            _touches = _next.ToArray();
            _next.Clear();
        }

        public static int touchCount { get { return _touches.Length; } }
        public static Touch GetTouch(int index) { return _touches[index]; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        /// <summary>
        /// The context object is ignored.
        /// </summary>
        public static void Log(object message, Object context) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
        /// <summary>
        /// Both overloads draw nothing here, unlike Unity, which draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
    }

    public static class Random
    {
        static System.Random _random = new System.Random();

        public static int seed { set { _random = new System.Random(value); } }
        public static float value { get { return (float)_random.NextDouble(); } }
        public static int Range(int min, int max) { return max <= min ? min : _random.Next(min, max); }
        public static float Range(float min, float max) { return min + (float)_random.NextDouble() * (max - min); }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
    public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

    /// <summary>Device stand-in: records and prints the movie it is asked to play.</summary>
    public static class Handheld
    {
        public static string LastMovie;

        /// <summary>
        /// Nothing plays: the colour and both modes are ignored, and the call always returns true.
        /// </summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            LastMovie = path;
            Console.WriteLine("[movie] " + path);
            return true;
        }
    }

    public enum iPhoneNetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaWiFiNetwork }

    /// <summary>Device stand-in: the host or a test sets the reachability; off until then.</summary>
    public static class iPhoneSettings
    {
        public static iPhoneNetworkReachability internetReachability = iPhoneNetworkReachability.NotReachable;
    }

    /// <summary>Device stand-in for java.util.Locale: answers from the machine's culture.</summary>
    public class AndroidJavaObject : IDisposable
    {
        readonly string _value;
        /// <summary>
        /// Holds a plain string, unlike Unity's AndroidJavaObject, which builds a Java object from
        /// a class name and arguments. Call supports only toString, which returns that string, and
        /// throws for any other method.
        /// </summary>
        public AndroidJavaObject(string value) { _value = value; }

        public T Call<T>(string method)
        {
            if (method == "toString") return (T)(object)_value;
            throw new NotSupportedException(method);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        readonly string _className;
        public AndroidJavaClass(string className) : base(className) { _className = className; }

        public T CallStatic<T>(string method)
        {
            if (Application.platform != RuntimePlatform.Android) throw new InvalidOperationException("Java classes exist only on Android");
            if (_className == "java/util/Locale" && method == "getDefault")
            {
                return (T)(object)new AndroidJavaObject(CultureInfo.CurrentCulture.Name.Replace('-', '_'));
            }
            throw new NotSupportedException(_className + "." + method);
        }
    }

    public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

    /// <summary>Device stand-in: holds the text the host or a test types.</summary>
    public class TouchScreenKeyboard
    {
        public static TouchScreenKeyboard Current;

        /// <summary>While a keyboard is open it covers the lower 40% of the screen (rows counted from the top).</summary>
        public static Rect area
        {
            get
            {
                bool open = Current != null && Current.active && !Current.done && !Current.wasCanceled;
                // A fixed band here, rather than the size of a real on-screen keyboard.
                return open ? new Rect(0, Screen.height * 0.6f, Screen.width, Screen.height * 0.4f) : default(Rect);
            }
        }

        public string text;
        public bool active = true;
        public bool done;
        public bool wasCanceled;

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type, bool autocorrection, bool multiline, bool secure, bool alert, string placeholder)
        {
            // Every argument but text is ignored and no system keyboard opens. The instance stays
            // open until the host or a test sets done, wasCanceled or active.
            Current = new TouchScreenKeyboard { text = text };
            return Current;
        }
    }
}
