// Stand-in for UnityEngine.Debug and UnityEngine.LogType (Unity engine); messages go to Host.Logs and Host.LogReceived.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Host.Log(Format(message), LogType.Log);

        public static void LogWarning(object message) => Host.Log(Format(message), LogType.Warning);

        public static void LogError(object message) => Host.Log(Format(message), LogType.Error);

        /// <summary>
        /// Logs only the exception's type name and message, without the stack trace that Unity
        /// records with it.
        /// </summary>
        public static void LogException(Exception exception) => Host.Log(exception.GetType().Name + ": " + exception.Message, LogType.Exception);

        private static string Format(object message) => message == null ? "Null" : message.ToString();
    }

    public enum LogType
    {
        Error,
        Warning,
        Log,
        Exception
    }
}
