// Stand-in for Unity's Debug: messages to the console; errors and exceptions also into EngineHost.errors.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(Text(message)); }

        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + Text(message)); }

        public static void LogError(object message)
        {
            string text = Text(message);
            EngineHost.errors.Add(text);
            Console.Error.WriteLine("Error: " + text);
        }

        public static void LogException(Exception exception)
        {
            string text = exception.ToString();
            EngineHost.errors.Add(text);
            Console.Error.WriteLine("Exception: " + text);
        }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
    }
}
