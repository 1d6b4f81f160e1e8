// Stand-in for UnityEngine.Debug (Unity is not on this machine): prints each line to the console after its kind.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void LogError(object message)
        {
            Write("Error", message);
        }

        public static void LogException(Exception exception)
        {
            Write("Exception", exception);
        }

        static void Write(string kind, object message)
        {
            Console.WriteLine(kind + ": " + (message == null ? "Null" : message.ToString()));
        }
    }
}
