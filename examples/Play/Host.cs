// The host's part: the typed commands (show, tap, wait, answer, swipe, wifi, quit) on the running
// game. The tests drive the game through the same class.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Jalvanor.Thylacine.Commons.Managers;
using UnityEngine;

namespace Play
{
    public static class Host
    {
        /// <summary>Registers the scenes and loads the first one, which moves on by itself.</summary>
        public static void Start()
        {
            Scenes.Register();
            Engine.LoadScene("scene_LPS_init");
            Wait(0.2f);
        }

        public static void Wait(float seconds) { Engine.Run(seconds); }

        /// <summary>
        /// Clicks the object as a finger would: only when it is active, its tk2dUIItem enabled, its
        /// collider, where it has one, enabled and its layer one the camera shows. Runs a frame
        /// after.
        /// </summary>
        public static bool Tap(string name)
        {
            tk2dUIItem named = UnityEngine.Object.FindObjectsOfType<tk2dUIItem>().FirstOrDefault(i => i.name == name);
            GameObject go = named != null ? named.gameObject : GameObject.Find(name);
            tk2dUIItem item = go == null ? null : go.GetComponent<tk2dUIItem>();
            bool shown = go == null || Camera.main == null || (Camera.main.cullingMask & (1 << go.layer)) != 0;
            bool tapped = item != null && item.enabled && (go.collider == null || go.collider.enabled) && shown;
            if (tapped) item.SimulateClick();
            Engine.Step(Engine.FrameTime);
            return tapped;
        }

        public static void Answer(string button)
        {
            EtceteraAndroidManager.AnswerAlert(button);
            Engine.Step(Engine.FrameTime);
        }

        /// <summary>A finger across the middle of the screen, over a few frames.</summary>
        public static void Swipe(bool left)
        {
            float y = Screen.height / 2f, from = Screen.width * (left ? 0.9f : 0.1f), to = Screen.width * (left ? 0.1f : 0.9f);
            const int steps = 5;
            Input.AddTouch(new Touch { position = new Vector2(from, y), phase = TouchPhase.Began });
            Engine.Step(Engine.FrameTime);
            for (int i = 1; i <= steps; i++)
            {
                float x = from + (to - from) * i / steps;
                Input.AddTouch(new Touch { position = new Vector2(x, y), deltaPosition = new Vector2((to - from) / steps, 0), deltaTime = Engine.FrameTime, phase = TouchPhase.Moved });
                Engine.Step(Engine.FrameTime);
            }
            Input.AddTouch(new Touch { position = new Vector2(to, y), phase = TouchPhase.Ended });
            Engine.Step(Engine.FrameTime);
        }

        public static void Wifi(bool on)
        {
            iPhoneSettings.internetReachability = on ? iPhoneNetworkReachability.ReachableViaWiFiNetwork : iPhoneNetworkReachability.NotReachable;
        }

        /// <summary>The scene, its active objects with what they show, sounds, an open alert or movie.</summary>
        public static string Show()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("scene: " + Application.loadedLevelName);
            foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.transform.parent == null))
            {
                Describe(go, 1, sb);
            }
            AudioSource[] playing = AudioSource.Playing;
            sb.AppendLine("sounds: " + (playing.Length == 0 ? "none" : string.Join(", ", playing.Select(s => s.clip.name))));
            if (EtceteraAndroid.OpenAlert != null) sb.AppendLine("alert: " + string.Join(" | ", EtceteraAndroid.OpenAlert));
            if (Handheld.LastMovie != null) sb.AppendLine("movie: " + Handheld.LastMovie);
            return sb.ToString();
        }

        /// <summary>Lists the object when it or something under it shows something or can be tapped.</summary>
        static void Describe(GameObject go, int depth, StringBuilder sb)
        {
            if (!go.activeInHierarchy) return;
            string what = "";
            tk2dBaseSprite sprite = go.GetComponent<tk2dBaseSprite>();
            if (sprite != null && sprite.CurrentSprite != null) what += " sprite=" + sprite.CurrentSprite.name + Colour(sprite.color);
            tk2dTextMesh text = go.GetComponent<tk2dTextMesh>();
            if (text != null) what += " text=\"" + text.ShownText.Replace("\n", "\\n") + "\"";
            TMPro.TextMeshPro tmp = go.GetComponent<TMPro.TextMeshPro>();
            if (tmp != null) what += " text=\"" + tmp.PlainText + "\"" + Colour(tmp.color);
            if (go.renderer != null && !go.renderer.enabled) what += " (hidden)";
            tk2dUIItem item = go.GetComponent<tk2dUIItem>();
            if (item != null) what += item.enabled && (go.collider == null || go.collider.enabled) ? " [tap]" : " [off]";
            StringBuilder children = new StringBuilder();
            foreach (Transform child in go.transform) Describe(child.gameObject, depth + 1, children);
            if (what.Length == 0 && children.Length == 0) return;
            sb.Append(' ', depth * 2).AppendLine(go.name + what).Append(children);
        }

        static string Colour(Color c)
        {
            return c == Color.white ? "" : string.Format(CultureInfo.InvariantCulture, " colour=({0:0.##},{1:0.##},{2:0.##},{3:0.##})", c.r, c.g, c.b, c.a);
        }

        /// <summary>Runs one typed command; false for quit.</summary>
        public static bool Execute(string line, Action<string> print)
        {
            string[] parts = line.Trim().Split(new[] { ' ' }, 2);
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0].ToLowerInvariant())
            {
                case "":
                    break;
                case "show":
                    print(Show());
                    break;
                case "tap":
                    if (!Tap(arg)) print("nothing to tap: " + arg);
                    break;
                case "wait":
                    Wait(float.Parse(arg, CultureInfo.InvariantCulture));
                    break;
                case "answer":
                    Answer(arg);
                    break;
                case "swipe":
                    Swipe(arg == "left");
                    break;
                case "wifi":
                    Wifi(arg == "on");
                    break;
                case "quit":
                    return false;
                default:
                    print("commands: show, tap NAME, wait SECONDS, answer TEXT, swipe left|right, wifi on|off, quit");
                    break;
            }
            return true;
        }
    }
}
