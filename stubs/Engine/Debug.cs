// Stand-in for the Unity engine: Debug and its ILogger, writing to standard output.
using System;
using System.Globalization;

namespace UnityEngine
{
    public interface ILogger
    {
        bool logEnabled { get; set; }
        void Log(object message);
        void Log(string tag, object message);
        void Log(string tag, object message, Object context);
        void Log(LogType logType, object message);
        void Log(LogType logType, object message, Object context);
        void Log(LogType logType, string tag, object message);
        void Log(LogType logType, string tag, object message, Object context);
        void LogError(string tag, object message);
        void LogError(string tag, object message, Object context);
        void LogWarning(string tag, object message);
        void LogWarning(string tag, object message, Object context);
        void LogException(Exception exception);
        void LogFormat(LogType logType, string format, params object[] args);
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; }

        /// <summary>
        /// There is no log handler: output always goes to standard output, where Unity's Logger
        /// passes it to the ILogHandler it is given.
        /// </summary>
        public Logger() { logEnabled = true; }

        void Write(LogType logType, string tag, object message)
        {
            if (!logEnabled) return;
            string text = message == null ? "Null" : message.ToString();
            if (tag != null) text = tag + ": " + text;
            // The type prefix, such as "Error: ", is added only here; Unity marks the type without
            // changing the text.
            if (logType != LogType.Log) text = logType + ": " + text;
            Console.WriteLine(text);
        }

        public void Log(object message) { Write(LogType.Log, null, message); }
        public void Log(string tag, object message) { Write(LogType.Log, tag, message); }
        /// <summary>
        /// The context object is ignored here.
        /// </summary>
        public void Log(string tag, object message, Object context) { Write(LogType.Log, tag, message); }
        public void Log(LogType logType, object message) { Write(logType, null, message); }
        public void Log(LogType logType, object message, Object context) { Write(logType, null, message); }
        public void Log(LogType logType, string tag, object message) { Write(logType, tag, message); }
        public void Log(LogType logType, string tag, object message, Object context) { Write(logType, tag, message); }
        public void LogError(string tag, object message) { Write(LogType.Error, tag, message); }
        public void LogError(string tag, object message, Object context) { Write(LogType.Error, tag, message); }
        public void LogWarning(string tag, object message) { Write(LogType.Warning, tag, message); }
        public void LogWarning(string tag, object message, Object context) { Write(LogType.Warning, tag, message); }
        public void LogException(Exception exception) { Write(LogType.Exception, null, exception); }
        public void LogFormat(LogType logType, string format, params object[] args)
        {
            Write(logType, null, string.Format(CultureInfo.InvariantCulture, format, args));
        }
    }

    public sealed class Debug
    {
        static readonly ILogger s_Logger = new Logger();

        public static ILogger logger { get { return s_Logger; } }

        public static void Log(object message) { s_Logger.Log(LogType.Log, message); }
        public static void LogError(object message) { s_Logger.Log(LogType.Error, message); }
        public static void LogWarning(object message) { s_Logger.Log(LogType.Warning, message); }
        public static void LogException(Exception exception) { s_Logger.LogException(exception); }
    }
}
