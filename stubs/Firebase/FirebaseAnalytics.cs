// Stand-in for Firebase Analytics: logs each event it is given. Written from what the game's scripts call.
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public const string EventAppOpen = "app_open";
        public const string EventLogin = "login";

        public static void LogEvent(string name)
        {
            Debug.Log("Firebase: LogEvent " + name);
        }

        public static void LogEvent(string name, string parameterName, long parameterValue)
        {
            Debug.Log("Firebase: LogEvent " + name + " (" + parameterName + "=" + parameterValue + ")");
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Debug.Log("Firebase: LogEvent " + name + " (" + string.Join(", ", parameters.Select(p => p.Name + "=" + p.Value)) + ")");
        }
    }

    public class Parameter
    {
        internal string Name { get; }
        internal string Value { get; }

        /// <summary>
        /// Takes only a string value; the Firebase class also has constructors for long and double
        /// values.
        /// </summary>
        public Parameter(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
}
