// Stand-in for UnityEngine.Debug and Application's log event: messages go to the console.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        internal static void Write(object message, LogType type, string stackTrace = "")
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            // Log, LogWarning and LogError hand listeners an empty stack trace, whereas Unity
            // normally passes the caller's.
            logMessageReceived?.Invoke(text, stackTrace, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Application.Write(message, LogType.Log); }
        public static void LogWarning(object message) { Application.Write(message, LogType.Warning); }
        public static void LogError(object message) { Application.Write(message, LogType.Error); }
        public static void LogException(Exception e) { Application.Write(e.GetType().Name + ": " + e.Message, LogType.Exception, e.StackTrace); }
    }
}
