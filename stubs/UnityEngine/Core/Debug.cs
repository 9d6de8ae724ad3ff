// Stand-in for UnityEngine.Debug and LogType (Unity engine): logs to the console and raises Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        /// <summary>
        /// Log, warning and error messages reach Application.logMessageReceived with an empty stack
        /// trace here, whereas Unity by default passes the caller's stack trace.
        /// </summary>
        public static void Log(object message) { Write(LogType.Log, message, null); }

        public static void LogWarning(object message) { Write(LogType.Warning, message, null); }

        public static void LogError(object message) { Write(LogType.Error, message, null); }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
        }

        private static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            string prefix;
            switch (type)
            {
                case LogType.Warning: prefix = "[Warning] "; break;
                case LogType.Error: prefix = "[Error] "; break;
                case LogType.Assert: prefix = "[Assert] "; break;
                case LogType.Exception: prefix = "[Exception] "; break;
                default: prefix = string.Empty; break;
            }
            Console.WriteLine(prefix + text);
            if (type == LogType.Exception && stackTrace != null) Console.WriteLine(stackTrace);
            Application.RaiseLog(text, stackTrace ?? string.Empty, type);
        }
    }
}
