// Stand-in for UnityEngine.Debug (plain engine stand-in): log messages go to
// Application.logMessageReceived and, unless the host turns it off, to the console.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>When false, messages still reach Application.logMessageReceived but are not printed.</summary>
        public static bool printToConsole = true;

        public static void Log(object message) { Write(message, LogType.Log); }
        /// <summary>
        /// The context object is ignored here; in Unity it links the message to that object in the
        /// editor console.
        /// </summary>
        public static void Log(object message, Object context) { Write(message, LogType.Log); }
        public static void LogWarning(object message) { Write(message, LogType.Warning); }
        public static void LogWarning(object message, Object context) { Write(message, LogType.Warning); }
        public static void LogError(object message) { Write(message, LogType.Error); }
        public static void LogError(object message, Object context) { Write(message, LogType.Error); }
        public static void LogException(Exception exception) { Write(exception, LogType.Exception); }

        /// <summary>
        /// These draw nothing here; Unity draws them in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }

        static void Write(object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            Application.RaiseLog(text, type == LogType.Exception ? ((Exception)message).StackTrace : "", type);
            if (!printToConsole) return;
            string prefix = type == LogType.Log ? "" : type + ": ";
            Console.WriteLine(prefix + text);
        }
    }
}
