// Stand-in for UnityEngine.Application (plain engine stand-in): data path set by the host, the
// log event, and Quit, which raises `quitting` and marks the application as quit for the host.
using System;

namespace UnityEngine
{
    public enum SystemLanguage { English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Portuguese = 28, Russian = 30, Spanish = 34, ChineseSimplified = 40, Unknown = 42 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static string dataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "stand-in-player");

        /// <summary>The folder PlayerPrefs and saves use; the host sets it.</summary>
        public static string persistentDataPath
        {
            get { System.IO.Directory.CreateDirectory(dataPath); return dataPath; }
            set { dataPath = value; }
        }

        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        /// <summary>True once Quit was called; the host stops its loop then.</summary>
        public static bool hasQuit { get; private set; }

        public static event LogCallback logMessageReceived;
        public static event Action quitting;

        public static void Quit() { Quit(0); }
        public static void Quit(int exitCode)
        {
            if (hasQuit) return;
            hasQuit = true;
            quitting?.Invoke();
            foreach (MonoBehaviour mb in MonoBehaviour.live.ToArray()) mb.Call("OnApplicationQuit");
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type) { logMessageReceived?.Invoke(condition, stackTrace, type); }
        internal static void ResetQuit() { hasQuit = false; }
    }
}
