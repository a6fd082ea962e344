// Stand-in for the Unity engine (not Unity's code): the frame loop, coroutines, Invoke, scenes,
// time and input, plus the host-side calls (Engine) that the start program and the tests use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The host's side: scenes are registered by name, frames are run, keys pressed and the
    /// application quit from here.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        internal static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        private static readonly List<(MonoBehaviour owner, IEnumerator routine, int frame)> coroutines = new List<(MonoBehaviour, IEnumerator, int)>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        internal static string nextScene;
        private static bool building;
        private static int frameCount;

        /// <summary>
        /// Destroys every object but those kept by DontDestroyOnLoad, builds the scene, then wakes
        /// what it holds.
        /// </summary>
        public static void LoadScene(string name)
        {
            foreach (var g in objects.Where(g => !g.keep && g.transform.parent == null).ToList())
            {
                Kill(g);
            }
            building = true;
            try
            {
                Scenes[name]();
            }
            finally
            {
                building = false;
            }
            foreach (var g in objects.ToList())
            {
                Awake(g);
            }
            Flush();
        }

        /// <summary>
        /// A new start of the application: no objects, time 0, PlayerPrefs read back from their file.
        /// </summary>
        public static void Reset()
        {
            foreach (var g in objects.Where(g => g.transform.parent == null).ToList())
            {
                Kill(g);
            }
            coroutines.Clear();
            invokes.Clear();
            doomed.Clear();
            nextScene = null;
            frameCount = 0;
            Time.time = 0;
            PlayerPrefs.prefs = null;
        }

        /// <summary>
        /// One fixed step: Start where due, FixedUpdate, physics, Update, coroutines and Invokes,
        /// then destruction and scene loading.
        /// </summary>
        public static void Frame()
        {
            // Every call advances time by exactly 0.02 and runs FixedUpdate and Update once each;
            // Unity's frames vary in length and can hold zero or several FixedUpdate steps.
            Time.time = (float)(++frameCount * 0.02);
            foreach (var b in Behaviours().Where(b => !b.started))
            {
                if (b.isRunning)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            Broadcast("FixedUpdate");
            Physics2D.Step();
            Broadcast("Update");
            foreach (var c in coroutines.ToList())
            {
                if (!c.owner.gameObject.activeInHierarchy)
                {
                    coroutines.Remove(c);
                }
                else if (c.frame < frameCount && Ready(c.routine.Current))
                {
                    coroutines.Remove(c);
                    StartCoroutine(c.owner, c.routine);
                }
            }
            foreach (var i in invokes.ToList().Where(i => Time.time >= i.time))
            {
                invokes.Remove(i);
                if (!i.owner.gameObject.destroyed)
                {
                    Send(i.owner, i.method);
                }
            }
            Flush();
        }

        public static void Press(KeyCode key)
        {
            Input.keys.Add(key);
            Frame();
            Input.keys.Clear();
        }

        public static void Quit() => Broadcast("OnApplicationQuit");

        internal static void Awake(GameObject g)
        {
            foreach (var b in g.components.OfType<MonoBehaviour>().ToList())
            {
                if (!building && !b.awoken && g.activeInHierarchy)
                {
                    b.awoken = true;
                    Send(b, "Awake");
                }
            }
        }

        /// <summary>
        /// Calls a message by name, private methods included; an exception is printed and the
        /// frame goes on.
        /// </summary>
        internal static object Send(Object target, string message, params object[] args)
        {
            var key = (target.GetType(), message);
            if (!methods.TryGetValue(key, out var method))
            {
                methods[key] = method = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            try
            {
                return method?.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
                return null;
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            try
            {
                if (routine.MoveNext())
                {
                    coroutines.Add((owner, routine, frameCount));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        private static bool Ready(object wait) => !(wait is WaitForSeconds w) || Time.time >= w.until;

        private static IEnumerable<MonoBehaviour> Behaviours() => objects.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>().ToList());

        private static void Broadcast(string message)
        {
            foreach (var b in Behaviours())
            {
                if (b.isRunning)
                {
                    Send(b, message);
                }
            }
        }

        private static void Flush()
        {
            foreach (var g in doomed.ToList())
            {
                Kill(g);
            }
            doomed.Clear();
            if (nextScene != null)
            {
                var name = nextScene;
                nextScene = null;
                LoadScene(name);
            }
        }

        private static void Kill(GameObject g)
        {
            foreach (var child in g.transform.children.ToList())
            {
                Kill(child.gameObject);
            }
            g.destroyed = true;
            g.components.ForEach(c => c.destroyed = true);
            g.transform.parent = null;
            objects.Remove(g);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }

        /// <summary>
        /// Fixed at 0.02 here; in Unity, deltaTime outside FixedUpdate is the length of the last
        /// frame and varies.
        /// </summary>
        public static float deltaTime => 0.02f;
    }

    public enum KeyCode
    {
        Space,
        Mouse0,
        Q,
        E,
        LeftControl
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => keys.Contains(key);

        /// <summary>
        /// Same as GetKey here; Unity reports GetKeyDown only on the frame a key goes down, which
        /// matches because Press holds a key for one frame.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
    }

    public static class Random
    {
        private static System.Random random = new System.Random();

        public static void InitState(int seed) => random = new System.Random(seed);

        /// <summary>
        /// Never returns max, while Unity's float Range can return max as well.
        /// </summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public class WaitForSeconds
    {
        internal readonly float until;

        public WaitForSeconds(float seconds)
        {
            until = Time.time + seconds;
        }
    }

    /// <summary>
    /// Game time is real time here.
    /// </summary>
    public class WaitForSecondsRealtime : WaitForSeconds
    {
        public WaitForSecondsRealtime(float seconds) : base(seconds)
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.nextScene = sceneName;
    }
}
