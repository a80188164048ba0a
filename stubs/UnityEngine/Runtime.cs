// Stand-in for UnityEngine (Unity engine): Time, Screen, GUI, Application, SystemInfo, Debug, PlayerPrefs.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    /// <summary>The simulated clock, advanced only by Host.Tick; the three times move together.</summary>
    public static class Time {
        internal static double clock;

        public static float deltaTime { get; internal set; }
        public static float time => (float)clock;
        public static float timeSinceLevelLoad => (float)clock;
        public static float realtimeSinceStartup => (float)clock;
    }

    public static class Screen {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class GUI {
        public static Color color { get; set; } = Color.white;
    }

    /// <summary>The GUI event OnGUI is running for; the host runs OnGUI once for each a frame.</summary>
    public class Event {
        public static Event current { get; internal set; }
        public EventType type { get; internal set; }
    }

    public enum EventType { Layout, Repaint }

    public enum RuntimePlatform {
        OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor
    }

    public enum SystemLanguage {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch,
        English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic,
        Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese,
        Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application {
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
    }

    public static class SystemInfo {
        public static string deviceModel { get; set; } = "PC";
    }

    /// <summary>Log and LogWarning go to Console.Out, errors to Console.Error, each with a prefix.</summary>
    public static class Debug {
        public static void Log(object message) => Console.Out.WriteLine("[Log] " + (message ?? "Null"));
        public static void LogWarning(object message) => Console.Out.WriteLine("[Warning] " + (message ?? "Null"));
        public static void LogError(object message) => Console.Error.WriteLine("[Error] " + (message ?? "Null"));
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
    }

    /// <summary>In memory only; a value read with the wrong getter gives the default, as in Unity.</summary>
    public static class PlayerPrefs {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void DeleteAll() { values.Clear(); }
        public static void Save() { }
    }
}
