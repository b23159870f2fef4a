// Stand-in for Unity's engine loop, time, input, screen, application and console. Engine is not
// Unity's API: it is the part that the start in example/ drives (scene, frames, pointer, messages).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static bool loading;
        static int frameCount, running;
        static Thread mainThread;
        static readonly Queue<Action> posted = new Queue<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Raised when the scene is unloaded, so that stand-ins forget the last start.</summary>
        public static event Action Unloaded;

        /// <summary>
        /// Runs the action on this thread, the main one, then what was posted to the main thread, as
        /// Unity runs posted work between frames. Code on other threads may not touch the scene.
        /// </summary>
        public static void Run(Action action)
        {
            if (running > 0)
            {
                action();
                return;
            }
            running++;
            try
            {
                action();
                while (true)
                {
                    Action next;
                    lock (posted)
                    {
                        if (posted.Count == 0) return;
                        next = posted.Dequeue();
                    }
                    try { next(); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
            finally { running--; }
        }

        /// <summary>Queues work for the main thread, from any thread.</summary>
        internal static void Post(Action action)
        {
            lock (posted) posted.Enqueue(action);
        }

        /// <summary>As in Unity, a scene call from another thread than the main one throws.</summary>
        internal static void MainThreadOnly(string member)
        {
            if (mainThread != null && Thread.CurrentThread != mainThread)
            {
                throw new InvalidOperationException(member + " can only be called from the main thread.");
            }
        }

        /// <summary>Unloads the scene, builds a new one and wakes its scripts (Awake).</summary>
        public static void Load(Action build)
        {
            mainThread = Thread.CurrentThread;
            Unload();
            Run(() =>
            {
                loading = true;
                try { build(); }
                finally { loading = false; }
                foreach (GameObject root in objects.Where(o => o.transform.parent == null).ToList()) AwakeTree(root);
            });
        }

        /// <summary>Destroys every object and resets time, input, screen and the stand-ins.</summary>
        public static void Unload()
        {
            foreach (GameObject o in objects.ToList()) Kill(o);
            pendingDestroy.Clear();
            Physics2D.touching.Clear();
            Time.timeScale = 1;
            Time.now = 0;
            Input.Reset();
            Screen.width = 1080;
            Screen.height = 1920;
            Screen.safeArea = new Rect(0, 0, 1080, 1920);
            Unloaded?.Invoke();
        }

        /// <summary>A prefab is kept outside the scene: its scripts never run.</summary>
        public static GameObject Prefab(GameObject original)
        {
            original.isPrefab = true;
            return original;
        }

        /// <summary>The pointer (mouse button 0) for the next frame, in screen pixels.</summary>
        public static void Pointer(bool held, Vector2 position)
        {
            Input.held = held;
            Input.mousePosition = position;
        }

        /// <summary>Sends a message such as OnApplicationFocus to every active script that has it.</summary>
        public static void SendMessage(string method, params object[] args)
        {
            Run(() =>
            {
                foreach (MonoBehaviour script in Scripts()) if (script.enabled) Call(script, method, args);
            });
        }

        /// <summary>One frame: Start, physics, Update, coroutines, LateUpdate, then destroys.</summary>
        public static void Frame(float seconds)
        {
            Run(() =>
            {
                frameCount++;
                Time.deltaTime = seconds * Time.timeScale;
                Time.now += Time.deltaTime;
                Input.NextFrame();
                foreach (MonoBehaviour script in Scripts())
                {
                    if (script.enabled && script.awoken && !script.started && script.gameObject.activeInHierarchy)
                    {
                        script.started = true;
                        Call(script, "Start");
                    }
                }
                Physics2D.Step(Time.deltaTime);
                Each("Update");
                foreach (MonoBehaviour script in Scripts())
                {
                    foreach (Coroutine c in script.coroutines.ToList())
                    {
                        if (script.coroutines.Contains(c) && script.gameObject.activeInHierarchy
                            && frameCount > c.frame && Time.now + 1e-6 >= c.resumeAt)
                        {
                            Step(script, c);
                        }
                    }
                }
                Each("LateUpdate");
                foreach (Object o in pendingDestroy.ToList())
                {
                    if (o is GameObject g)
                    {
                        if (g.transform.parent != null) g.transform.parent = null;
                        Kill(g);
                    }
                    o.destroyed = true;
                }
                pendingDestroy.Clear();
            });
        }

        static void Each(string method)
        {
            foreach (MonoBehaviour script in Scripts())
            {
                if (script.started && script.enabled && script.gameObject.activeInHierarchy) Call(script, method);
            }
        }

        internal static IEnumerable<Component> SceneComponents()
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).ToList();
        }

        static List<MonoBehaviour> Scripts()
        {
            return SceneComponents().OfType<MonoBehaviour>().ToList();
        }

        internal static void AwakeTree(GameObject root)
        {
            if (loading || !root.activeInHierarchy) return;
            foreach (MonoBehaviour script in root.components.OfType<MonoBehaviour>().ToList())
            {
                if (!script.awoken) Awake(script);
            }
            foreach (Transform child in root.transform) AwakeTree(child.gameObject);
        }

        internal static void Awake(MonoBehaviour script)
        {
            script.awoken = true;
            Call(script, "Awake");
        }

        /// <summary>Sends a message to the scripts of one object, as trigger contacts do.</summary>
        internal static void Send(GameObject target, string method, object arg)
        {
            foreach (MonoBehaviour script in target.components.OfType<MonoBehaviour>().ToList()) Call(script, method, arg);
        }

        /// <summary>Calls a script's method by name, public or private, as Unity does.</summary>
        static void Call(MonoBehaviour script, string method, params object[] args)
        {
            var key = (script.GetType(), method);
            if (!methods.TryGetValue(key, out MethodInfo info))
            {
                info = script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                methods[key] = info;
            }
            if (info == null) return;
            try
            {
                info.Invoke(script, info.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>Runs a coroutine to its next yield: null waits a frame, WaitForSeconds game time.</summary>
        internal static void Step(MonoBehaviour script, Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext())
                {
                    script.coroutines.Remove(c);
                    return;
                }
            }
            catch (Exception e)
            {
                script.coroutines.Remove(c);
                Debug.LogException(e);
                return;
            }
            c.frame = frameCount;
            c.resumeAt = c.routine.Current is WaitForSeconds wait ? Time.now + wait.seconds : 0;
        }

        static void Kill(GameObject o)
        {
            foreach (Transform child in o.transform) Kill(child.gameObject);
            foreach (Component component in o.components)
            {
                component.destroyed = true;
                if (component is MonoBehaviour script) script.coroutines.Clear();
            }
            o.destroyed = true;
            objects.Remove(o);
        }
    }

    public static class Time
    {
        internal static double now;
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    public static class Input
    {
        internal static bool held;
        static bool heldLastFrame, down, up;

        public static Vector3 mousePosition { get; internal set; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }

        /// <summary>The start gives the mouse only; as in Unity, there is no touch to get.</summary>
        public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }

        internal static void NextFrame()
        {
            down = held && !heldLastFrame;
            up = !held && heldLastFrame;
            heldLastFrame = held;
        }

        internal static void Reset()
        {
            held = heldLastFrame = down = up = false;
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static Rect safeArea { get; set; } = new Rect(0, 0, 1080, 1920);
    }

    public static class Application
    {
        /// <summary>The folder named by PERSISTENT_DATA_PATH, or one in the temporary folder.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "unity-persistent-data");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine(message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
    }
}
