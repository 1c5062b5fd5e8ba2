/*
 * Wraps Unity's Debug API in static helpers. Message, warning, error, formatted and exception
 * logging can all be turned off through one shared switch. Drawing, pausing, debugger breaks and
 * console calls ignore that switch and always pass through. Each log method reads LoggingEnabled
 * when it is called, so changing it affects every later call from any caller.
 */
using System;
using UnityEngine;

public class Logger
{
    /// <summary>
    /// Shared mutable flag checked on every log call; it does not gate the drawing, break, clear or
    /// console-visibility members.
    /// </summary>
    public static bool LoggingEnabled = true;
    public static void LogMessage(object message, UnityEngine.Object context = null)
    {
        if (LoggingEnabled)
        {
            // Unity's overloaded == also treats a destroyed object as null, so such a context
            // falls back to the overload without a context.
            if (context == null)
            {
                UnityEngine.Debug.Log(message);
            }
            else
            {
                UnityEngine.Debug.Log(message, context);
            }
        }
    }

    public static void LogErrorMessage(object message, UnityEngine.Object context = null)
    {
        if (LoggingEnabled)
        {
            if (context == null)
            {
                UnityEngine.Debug.LogError(message);
            }
            else
            {
                UnityEngine.Debug.LogError(message, context);
            }
        }
    }
    public static void LogWarningMessage(object message, UnityEngine.Object context = null)
    {
        if (LoggingEnabled)
        {
            if (context == null)
            {
                UnityEngine.Debug.LogWarning(message);
            }
            else
            {
                UnityEngine.Debug.LogWarning(message, context);
            }
        }
    }
    public static void LogWarningFormatted(string format, params object[] args)
    {
        if (LoggingEnabled)
        {
            UnityEngine.Debug.LogWarningFormat(format, args);
        }
    }
    public static void LogFormatted(string format, params object[] args)
    {
        if (LoggingEnabled)
        {
            UnityEngine.Debug.LogFormat(format, args);
        }
    }
    public static void LogException(Exception exception, UnityEngine.Object context = null)
    {
        if (LoggingEnabled)
        {
            // Unlike the message methods, the context is forwarded even when it is null.
            UnityEngine.Debug.LogException(exception, context);;
        }
    }
    /// <summary>
    /// Reads and writes Unity's flag directly, whatever LoggingEnabled is.
    /// </summary>
    public static bool DeveloperConsoleVisible
    {
        get
        {
            return UnityEngine.Debug.developerConsoleVisible;
        }
        set
        {
            UnityEngine.Debug.developerConsoleVisible = value;
        }
    }
   
      public static bool IsDebugBuild
    {
        get { return Debug.isDebugBuild; }
    }
    
    public static void DrawLineDebug(Vector3 start, Vector3 end, Color? color = null, float duration = 0.0f, bool depthTest = true)
    {
        // A nullable colour is used because a Color default can't be a compile-time constant;
        // calling with no colour draws white.
        Color c = Color.white;
        if (color != null)
        {
            c = (Color)color;
        }

        UnityEngine.Debug.DrawLine(start, end, c, duration, depthTest);
    }
    public static void DrawRayDebug(Vector3 start, Vector3 direction, Color? color = null, float duration = 0.0f, bool depthTest = true)
    {
        Color c = Color.white;
        if (color != null)
        {
            c = (Color)color;
        }
        
        UnityEngine.Debug.DrawRay(start, direction, c, duration, depthTest);
    }

    /// <summary>
    /// Pauses the editor's play mode, whereas BreakIntoDebugger asks an attached debugger to stop.
    /// </summary>
    public static void BreakExecution()
    {
        UnityEngine.Debug.Break();
    }
    public static void BreakIntoDebugger()
    {
       UnityEngine.Debug.DebugBreak();
    }
    public static void ClearConsole()
    {
        UnityEngine.Debug.ClearDeveloperConsole();
    }
}
