// Stand-in for UnityEngine.Debug (Unity is not on this machine): prints to the console and raises LogMessage
// so the host and tests can capture each line.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        public static event Action<LogType, string> LogMessage;

        // False silences the console; LogMessage still fires.
        public static bool WriteToConsole = true;

        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.ToString());
        }

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            if (WriteToConsole)
            {
                if (type == LogType.Log)
                    Console.WriteLine(text);
                else
                    Console.WriteLine(type + ": " + text);
            }
            LogMessage?.Invoke(type, text);
        }
    }
}
