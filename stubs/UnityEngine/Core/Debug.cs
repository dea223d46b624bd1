// Stand-in for Unity's engine (UnityEngine.Debug): writes the log to standard error.
using System;

namespace UnityEngine
{
    /// <summary>The engine's log.</summary>
    public static class Debug
    {
        static bool s_debugBuild;
        /// <summary>False unless the start makes a development build (SetDebugBuild): the headless player stands in for the shipped (release) build.</summary>
        public static bool isDebugBuild { get { return s_debugBuild; } }
        /// <summary>Makes the player a development build, as Unity's "Development Build" option does (the start's --debug setting).</summary>
        public static void SetDebugBuild(bool debugBuild) { s_debugBuild = debugBuild; }
        /// <summary>Logs a message.</summary>
        public static void Log(object message) { System.Console.Error.WriteLine(message); }
        /// <summary>Logs a warning.</summary>
        public static void LogWarning(object message) { System.Console.Error.WriteLine("Warning: " + message); }
        /// <summary>Logs an error.</summary>
        public static void LogError(object message) { System.Console.Error.WriteLine("Error: " + message); }
        /// <summary>Logs an exception with its stack trace.</summary>
        public static void LogException(Exception exception) { System.Console.Error.WriteLine("Exception: " + exception); }
        /// <summary>Logs an exception thrown by a script of an object.</summary>
        public static void LogException(Exception exception, Object context) { LogException(exception); }
    }
}
