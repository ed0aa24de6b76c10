using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the game afresh for each test, as a new start of the program: the scripts' static
    /// fields as they were at load, no objects, and empty PlayerPrefs in a file of the tests' own.
    /// </summary>
    public static class Game
    {
        static Dictionary<FieldInfo, object> initial;

        [ModuleInitializer]
        internal static void Load()
        {
            initial = typeof(GameStage).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(f => !f.IsLiteral && !f.IsInitOnly)
                .ToDictionary(f => f, f => f.GetValue(null));
            Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", Path.Combine(Path.GetTempPath(), "chess3d-tests", "playerprefs.json"));
        }

        public static void Reset()
        {
            foreach (KeyValuePair<FieldInfo, object> field in initial)
            {
                field.Key.SetValue(null, field.Value);
            }
            EngineLoop.Reset();
            PlayerPrefs.DeleteAll();
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// A fresh start in the host's _Menu; returns its screen.
        /// </summary>
        public static string Start()
        {
            Reset();
            Host.Start();
            return Host.Screen();
        }

        /// <summary>
        /// Types the lines into the host; returns the screen after the last one.
        /// </summary>
        public static string Run(params string[] lines)
        {
            string screen = null;
            foreach (string line in lines)
            {
                screen = Host.Run(line);
            }
            return screen;
        }

        /// <summary>
        /// The board's rows of a screen.
        /// </summary>
        public static string Board(string screen)
        {
            return string.Join("\n", screen.Split('\n').Where(l => l.StartsWith("  ")));
        }
    }
}
