// Stand-in for UnityEngine.Debug (Unity engine): logs to the console (Log to stdout, warnings and errors to stderr) with a level prefix.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        internal static void Write(LogType type, string message, string stackTrace)
        {
            string line = "[" + type + "] " + message + (type == LogType.Exception && stackTrace != null ? "\n" + stackTrace : "");
            if (type == LogType.Log) Console.Out.WriteLine(line);
            else Console.Error.WriteLine(line);
            Application.RaiseLog(message, stackTrace ?? "", type);
        }

        static string Text(object message) => message == null ? "Null" : message.ToString();

        public static void Log(object message) => Write(LogType.Log, Text(message), null);
        /// <summary>
        /// The context is ignored here and in the other context overloads; Unity links the log
        /// entry to that object.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogFormat(Object context, string format, params object[] args) => Log(string.Format(format, args));

        public static void LogWarning(object message) => Write(LogType.Warning, Text(message), null);
        public static void LogWarning(object message, Object context) => LogWarning(message);

        public static void LogError(object message) => Write(LogType.Error, Text(message), null);
        public static void LogError(object message, Object context) => LogError(message);

        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.ToString());
        public static void LogException(Exception exception, Object context) => LogException(exception);

        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", null); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, Text(message), null); }
        public static void Assert(bool condition, object message, Object context) => Assert(condition, message);

        /// <summary>
        /// Both DrawLine overloads draw nothing here; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
    }
}
