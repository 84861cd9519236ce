/*
 * Stand-in for the engine (not Unity itself): Time with a fixed frame step, Input whose keys and
 * touches a host sets, Application (Quit ends the host; systemLanguage from the process's culture)
 * and PlayerPrefs kept in the JSON file that the PLAYERPREFS_FILE environment variable names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public const float step = 1f / 60f;

        /// <summary>
        /// Every frame lasts exactly Time.step (1/60 s) here, so 60 frames add one second to time;
        /// Unity measures real frame time and scales deltaTime by timeScale.
        /// </summary>
        public static float deltaTime => step;
        public static float unscaledDeltaTime => step;
        public static float time { get; private set; }

        internal static void Advance() => time += step;
        internal static void Reset() => time = 0f;
    }

    public enum KeyCode { None, Escape }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly List<Touch> touchList = new List<Touch>();

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        public static int touchCount => touchList.Count;
        public static Touch GetTouch(int index) => touchList[index];

        /// <summary>Host: the key counts as pressed down during the next frame.</summary>
        public static void PressKey(KeyCode key) => keysDown.Add(key);

        /// <summary>Host: a finger's touch for the next frame (Began, Moved, Stationary or Ended).</summary>
        public static void SetTouch(int fingerId, Vector2 position, TouchPhase phase)
        {
            touchList.RemoveAll(t => t.fingerId == fingerId);
            touchList.Add(new Touch { fingerId = fingerId, position = position, phase = phase });
        }

        internal static void EndFrame()
        {
            keysDown.Clear();
            touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < touchList.Count; i++)
                touchList[i] = new Touch { fingerId = touchList[i].fingerId, position = touchList[i].position, phase = TouchPhase.Stationary };
        }

        internal static void Reset()
        {
            keysDown.Clear();
            touchList.Clear();
        }
    }

    public enum SystemLanguage { English, Dutch, French, German, Italian, Portuguese, Spanish }

    public static class Application
    {
        /// <summary>
        /// Setting this has no effect in this stub, whose frames always step by Time.step, unlike
        /// Unity, which paces frames by it.
        /// </summary>
        public static int targetFrameRate = -1;
        public static bool quitRequested { get; private set; }

        public static void Quit() => quitRequested = true;

        internal static void Reset() => quitRequested = false;

        public static SystemLanguage systemLanguage
        {
            get
            {
                var culture = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                if (culture == "iv")
                    culture = (Environment.GetEnvironmentVariable("LC_ALL") ?? Environment.GetEnvironmentVariable("LANG") ?? "en").Split('_', '.', '-')[0];
                switch (culture)
                {
                    case "nl": return SystemLanguage.Dutch;
                    case "fr": return SystemLanguage.French;
                    case "de": return SystemLanguage.German;
                    case "it": return SystemLanguage.Italian;
                    case "pt": return SystemLanguage.Portuguese;
                    case "es": return SystemLanguage.Spanish;
                    // Any other language, such as Japanese, gives English here, whereas Unity
                    // reports that language or Unknown.
                    default: return SystemLanguage.English;
                }
            }
        }
    }

    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;
        static string path;

        static Store Data
        {
            get
            {
                var file = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.json";
                if (store == null || file != path)
                {
                    path = file;
                    var json = File.Exists(path) ? File.ReadAllText(path) : "";
                    store = string.IsNullOrWhiteSpace(json) ? new Store() : JsonSerializer.Deserialize<Store>(json);
                }
                return store;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Data.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Data.floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.strings.TryGetValue(key, out var v) ? v : defaultValue;

        public static bool HasKey(string key) => Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);

        /// <summary>
        /// Each Set writes the whole file at once, unlike Unity, which keeps changes in memory
        /// until Save or quit.
        /// </summary>
        public static void SetInt(string key, int value) { Remove(key); Data.ints[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Remove(key); Data.floats[key] = value; Save(); }
        public static void SetString(string key, string value) { Remove(key); Data.strings[key] = value; Save(); }

        static void Remove(string key)
        {
            Data.ints.Remove(key);
            Data.floats.Remove(key);
            Data.strings.Remove(key);
        }

        public static void Save() => File.WriteAllText(path, JsonSerializer.Serialize(Data));
    }
}
