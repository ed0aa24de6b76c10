// Stand-in for Unity's player loop and scene loading. The host drives it: it registers how each
// scene is built, runs frames and presses keys. The engine's order is kept: Awake when an object
// is created or its scene loads, Start before a behaviour's first Update, Update each enabled
// behaviour every frame, Invoke on game time, and LoadScene at the end of the frame, dropping
// every object of the old scene except those passed to DontDestroyOnLoad.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>Game time of one frame, in seconds.</summary>
        const float FrameTime = 0.02f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static List<MonoBehaviour> loadingAwakes;
        internal static string activeScene = "";
        internal static string pendingScene;

        /// <summary>Exceptions thrown by the scripts' messages; the engine logs them and goes on.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        public static void AddScene(string name, Action build) => scenes[name] = build;

        /// <summary>An object made as an asset (a prefab): not in any scene, never woken.</summary>
        public static GameObject Prefab(string name)
        {
            return new GameObject(name) { asset = true };
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return objects.Where(g => g.inScene && g.activeInHierarchy).ToList();
        }

        internal static void Awake(Component c)
        {
            if (!(c is MonoBehaviour m) || m.awoken) return;
            m.awoken = true;
            if (loadingAwakes != null) loadingAwakes.Add(m);
            else Send(m, "Awake");
        }

        internal static void Invoke(MonoBehaviour target, string method, float delay)
        {
            invokes.Add((target, method, Time.time + delay));
        }

        internal static void LoadScene(string name)
        {
            if (!scenes.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' is not in the build");
            pendingScene = name;
        }

        static void ApplyPendingLoad()
        {
            while (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                foreach (GameObject g in objects.Where(g => g.transform.parent == null && !g.persistent).ToList())
                {
                    g.DestroyTree();
                }
                activeScene = name;
                loadingAwakes = new List<MonoBehaviour>();
                scenes[name]();
                List<MonoBehaviour> woken = loadingAwakes;
                loadingAwakes = null;
                foreach (MonoBehaviour m in woken) Send(m, "Awake");
            }
        }

        /// <summary>Runs one frame: Start where due, Update, the invokes that are due, then a pending scene load.</summary>
        public static void Frame()
        {
            ApplyPendingLoad();
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            List<MonoBehaviour> live = Behaviours();
            foreach (MonoBehaviour m in live.Where(m => !m.started))
            {
                if (Runs(m) && !m.started)
                {
                    m.started = true;
                    Send(m, "Start");
                }
            }
            foreach (MonoBehaviour m in live)
            {
                if (Runs(m) && m.started) Send(m, "Update");
            }
            foreach (var due in invokes.Where(i => i.time <= Time.time).OrderBy(i => i.time).ToList())
            {
                invokes.Remove(due);
                if (due.target) Send(due.target, due.method);
            }
            Input.EndFrame();
            ApplyPendingLoad();
        }

        /// <summary>Runs frames for the given seconds of game time.</summary>
        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 1e-4f; t += FrameTime) Frame();
        }

        public static void PressKey(KeyCode key) => Input.Press(key);

        /// <summary>Drops every object, pending invoke and key, as a new start of the player does.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects.Where(g => g.transform.parent == null).ToList()) g.DestroyTree();
            objects.Clear();
            invokes.Clear();
            Errors.Clear();
            pendingScene = null;
            activeScene = "";
            Time.time = 0;
            Time.timeScale = 1;
            Input.EndFrame();
            PlayerPrefs.Unload();
        }

        static List<MonoBehaviour> Behaviours()
        {
            return objects.Where(g => g.inScene).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
        }

        static bool Runs(MonoBehaviour m) => m && m.enabled && m.gameObject.activeInHierarchy;

        /// <summary>Calls a script's message by name, as the engine does: any access, declared on its class or a base.</summary>
        public static bool Send(Component target, string method, params object[] args)
        {
            MethodInfo info = Find(target.GetType(), method, args.Length);
            if (info == null) return false;
            try
            {
                info.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Errors.Add(e.InnerException);
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        internal static MethodInfo Find(Type type, string method, int parameters)
        {
            if (methods.TryGetValue((type, method + parameters), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == parameters);
            }
            return methods[(type, method + parameters)] = found;
        }
    }
}
