// Stand-in for Unity's Debug: one line per message on standard output, warnings and errors marked.
using System;

namespace UnityEngine
{
    /// <summary>Logging to standard output.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine("[Warning] " + message);

        public static void LogError(object message) => Console.WriteLine("[Error] " + message);
    }
}
