// Stand-in for Unity (UnityEngine): Debug - log lines to standard output ("Warning: " and "Error: " marked); lines are not drawn. Written from what the game's scripts call.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Write("", message);

        public static void LogFormat(string format, params object[] args) => Write("", Format(format, args));

        /// <summary>
        /// The context is ignored, whereas Unity uses it to link the message to that object in the
        /// Console.
        /// </summary>
        public static void LogFormat(Object context, string format, params object[] args) => Write("", Format(format, args));

        public static void LogWarning(object message) => Write("Warning: ", message);

        public static void LogWarningFormat(string format, params object[] args) => Write("Warning: ", Format(format, args));

        public static void LogWarningFormat(Object context, string format, params object[] args) => Write("Warning: ", Format(format, args));

        public static void LogError(object message) => Write("Error: ", message);

        public static void LogErrorFormat(string format, params object[] args) => Write("Error: ", Format(format, args));

        public static void LogException(Exception exception) => Write("Error: ", exception);

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        private static string Format(string format, object[] args)
        {
            if (args == null || args.Length == 0)
            {
                return format;
            }
            return string.Format(format, args);
        }

        private static void Write(string mark, object message) => Console.Out.WriteLine(mark + (message ?? "Null"));
    }
}
