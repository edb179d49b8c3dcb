// Stand-in for Unity's application services: Application, Debug, PlayerPrefs, Input, Screen and
// the enums the scripts name. Logs go to the console; the device is this machine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Threading;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public enum ThreadPriority { Low, BelowNormal, Normal, High }

    public enum SystemLanguage
    {
        Arabic, ChineseSimplified, ChineseTraditional, English, Finnish, French, German, Hungarian,
        Indonesian, Italian, Japanese, Korean, Polish, Portuguese, Russian, Spanish, Swedish, Thai,
        Turkish, Vietnamese, Unknown
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>Raised by Quit; the host stops running frames.</summary>
        public static event Action quitting;

        /// <summary>The folder named by UNITY_PERSISTENT_DATA_PATH, else one under the user's data.</summary>
        public static string persistentDataPath =>
            Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity3d");

        /// <summary>
        /// Only stored in this stub; nothing here reads it, whereas in Unity it changes the
        /// priority of background loading.
        /// </summary>
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

        /// <summary>The language of the current UI culture, by its English name.</summary>
        public static SystemLanguage systemLanguage =>
            Enum.TryParse(CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0], out SystemLanguage eLang) ? eLang : SystemLanguage.Unknown;

        /// <summary>
        /// Only prints the URL, where Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);

        /// <summary>
        /// Only raises quitting; the process keeps running until the host reacts, whereas Unity's
        /// Quit shuts the player down.
        /// </summary>
        public static void Quit() => quitting?.Invoke();

        internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
    }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);

        internal static void Write(LogType type, object message, string stackTrace = null)
        {
            string szText = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? szText : type + ": " + szText);
            Application.RaiseLog(szText, stackTrace ?? new System.Diagnostics.StackTrace(2).ToString(), type);
        }
    }

    /// <summary>Kept in PlayerPrefs.json in persistentDataPath; Save writes it.</summary>
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store s_pStore;
        private static string s_szFile;

        private static Store Prefs
        {
            get
            {
                string szFile = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (szFile != s_szFile)
                {
                    s_szFile = szFile;
                    s_pStore = File.Exists(szFile) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(szFile)) : new Store();
                }
                return s_pStore;
            }
        }

        public static int GetInt(string key, int defaultValue) => Prefs.Ints.TryGetValue(key, out int nValue) ? nValue : defaultValue;
        public static void SetInt(string key, int value) => Prefs.Ints[key] = value;
        public static void SetString(string key, string value) => Prefs.Strings[key] = value;

        /// <summary>
        /// This stub writes the file only when Save is called, unlike Unity, which also writes
        /// preferences when the application quits.
        /// </summary>
        public static void Save()
        {
            Store pStore = Prefs;
            Directory.CreateDirectory(Path.GetDirectoryName(s_szFile));
            File.WriteAllText(s_szFile, JsonSerializer.Serialize(pStore));
        }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
    }

    /// <summary>The mouse is standard input: each line read is one click of button 0.</summary>
    public static class Input
    {
        private static int s_nPendingClicks;
        private static bool s_bClickedThisFrame;
        private static Thread s_pReader;

        public static Gyroscope gyro { get; } = new Gyroscope();

        public static bool GetMouseButtonDown(int button)
        {
            if (s_pReader == null)
            {
                s_pReader = new Thread(() => { while (Console.In.ReadLine() != null) Interlocked.Increment(ref s_nPendingClicks); }) { IsBackground = true };
                s_pReader.Start();
            }
            return button == 0 && s_bClickedThisFrame;
        }

        internal static void NextFrame() => s_bClickedThisFrame = Interlocked.Exchange(ref s_nPendingClicks, 0) > 0;
    }

    public static class Screen
    {
        /// <summary>
        /// Only stored in this stub; it has no effect on the machine's sleep, unlike Unity on a
        /// device.
        /// </summary>
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }
}
