/*
 * Static wrappers that forward each call unchanged to Debug.logger, Unity's default logger, so the
 * project's logging goes through one class and can be switched off in one place.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Rawコンソールログの出力クラス
/// </summary>
public class DebugLogger
{
    public static void SetEnableLog(bool enable)
    {
        // Switching logEnabled off on this shared logger silences every overload here, not one
        // message type alone.
        Debug.logger.logEnabled = enable;
    }

    public static void Log(object message)
    {
        Debug.logger.Log(message);
    }

    public static void Log(string tag, object message)
    {
        Debug.logger.Log(tag, message);
    }

    public static void Log(string tag, object message, Object context)
    {
        Debug.logger.Log(tag, message, context);
    }

    public static void Log(LogType logType, object message)
    {
        Debug.logger.Log(logType, message);
    }

    public static void Log(LogType logType, object message, Object context)
    {
        Debug.logger.Log(logType, message, context);
    }

    public static void Log(LogType logType, string tag, object message)
    {
        Debug.logger.Log(logType, tag, message);
    }

    public static void Log(LogType logType, string tag, object message, Object context)
    {
        Debug.logger.Log(logType, tag, message, context);
    }

    /// <summary>
    /// LogError and LogWarning take a tag and set the log type themselves.
    /// </summary>
    public static void LogError(string tag, object message)
    {
        Debug.logger.LogError(tag, message);
    }

    public static void LogError(string tag, object message, Object context)
    {
        Debug.logger.LogError(tag, message, context);
    }

    public static void LogException(Exception exception)
    {
        Debug.logger.LogException(exception);
    }

    /// <summary>
    /// Passes format and args through for the logger to format.
    /// </summary>
    public static void LogFormat(LogType logType, string format, params object[] args)
    {
        Debug.logger.LogFormat(logType, format, args);
    }

    public static void LogWarning(string tag, object message)
    {
        Debug.logger.LogWarning(tag, message);
    }

    public static void LogWarning(string tag, object message, Object context)
    {
        Debug.logger.LogWarning(tag, message, context);
    }
}
