// Stand-in for Firebase Analytics: records each logged event as "name k=v k=v" and prints it.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string text;

        public Parameter(string parameterName, string parameterValue) { text = parameterName + "=" + parameterValue; }
        public Parameter(string parameterName, long parameterValue) : this(parameterName, parameterValue.ToString(CultureInfo.InvariantCulture)) { }
        public Parameter(string parameterName, double parameterValue) : this(parameterName, parameterValue.ToString(CultureInfo.InvariantCulture)) { }
    }

    public static class FirebaseAnalytics
    {
        public static readonly List<string> Logged = new List<string>();

        /// <summary>
        /// Nothing reaches Firebase here: each event goes only into Logged, which the real API does
        /// not have, and into the Unity log.
        /// </summary>
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            string line = name;
            foreach (Parameter p in parameters) line += " " + p.text;
            lock (Logged) Logged.Add(line);
            Debug.Log(line);
        }

        public static void LogEvent(string name, string parameterName, string parameterValue) => LogEvent(name, new Parameter(parameterName, parameterValue));
        public static void LogEvent(string name, string parameterName, long parameterValue) => LogEvent(name, new Parameter(parameterName, parameterValue));
        public static void LogEvent(string name, string parameterName, double parameterValue) => LogEvent(name, new Parameter(parameterName, parameterValue));
    }
}
