// Stand-in for UnityEngine.Debug: one line per message on standard output.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception.GetType().FullName + ": " + exception.Message);
            string[] stack = (exception.StackTrace ?? "").Split('\n');
            // Prints at most the first four stack lines, skipping blank ones; Unity logs the whole
            // trace.
            for (int i = 0; i < stack.Length && i < 4; i++)
            {
                if (stack[i].Trim().Length > 0)
                {
                    Console.WriteLine("  " + stack[i].Trim());
                }
            }
        }
    }
}
