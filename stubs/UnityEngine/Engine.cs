// Stand-in for the Unity engine: the player loop (EngineHost), simulated Time, Application, Screen, Debug and scenes.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        internal class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<(Object obj, double due)> destroyQueue = new List<(Object, double)>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<(string obj, string method, string arg)> messages = new List<(string, string, string)>();
        static readonly object messageLock = new object();
        internal static (string name, AsyncOperation op)? pendingScene;

        public static string WebRoot { get; set; }
        public static event Action AfterUpdate;
        public static Action<Exception> OnException;
        public static Func<string, object[], object> NativeCall;

        static partial void ResetSurface();   // the rest of the engine (input, UI) clears its state here

        // A fresh engine: no scenes, objects, queued work or cached assets; the clock at zero.
        public static void Init(string dataPath, string persistentDataPath, string webRoot)
        {
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            scenes.Clear();
            lock (messageLock)
            {
                messages.Clear();
            }
            pendingScene = null;
            AfterUpdate = null;
            OnException = null;
            NativeCall = null;
            WebRoot = webRoot;
            Scene.Reset();
            Time.Reset();
            Random.Reset();
            Resources.Reset();
            Application.Reset(dataPath, persistentDataPath);
            Screen.SetResolution(1080, 1920, true);
            Debug.unityLogger.logEnabled = true;
            ResetSurface();
        }

        public static void AddScene(string name, Action build) { scenes[name] = build; }

        public static IEnumerable<GameObject> Roots()
        {
            return objects.FindAll(g => !g.destroyed && g.transform.parent is null);
        }

        // Queued from any thread (the native app's callback); delivered at the start of the next frame.
        public static void UnitySendMessage(string objectName, string methodName, string arg)
        {
            lock (messageLock)
            {
                messages.Add((objectName, methodName, arg));
            }
        }

        public static void Run(float seconds)
        {
            double end = Time.timeD + seconds;
            while (Time.timeD < end - 1e-6)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            if (pendingScene.HasValue && pendingScene.Value.op.allowSceneActivation)
            {
                var (name, op) = pendingScene.Value;
                pendingScene = null;
                SceneManager.Load(name);
                op.done = true;
            }
            (string obj, string method, string arg)[] queued;
            lock (messageLock)
            {
                queued = messages.ToArray();
                messages.Clear();
            }
            foreach (var m in queued)
            {
                GameObject target = GameObject.Find(m.obj);
                if (target is null)
                {
                    Debug.LogError("UnitySendMessage: no active object named " + m.obj);
                }
                else
                {
                    target.SendMessage(m.method, m.arg);
                }
            }
            Input.OnFrameStart();
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (Live(b) && !b.started)
                {
                    b.started = true;
                    b.Call("Start");
                }
            }
            ForEachLive("Update", true);
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.Ready)
                {
                    c.Step();
                }
            }
            foreach (Invocation i in invokes.ToArray())
            {
                if (Time.timeD >= i.due - 1e-6 && invokes.Contains(i) && !i.owner.destroyed)
                {
                    invokes.Remove(i);
                    i.owner.Call(i.method);
                }
            }
            Guard(() => AfterUpdate?.Invoke());
            ForEachLive("LateUpdate", false);
            // OnGUI runs once per frame here. Unity calls it at least twice per frame, for layout
            // and repaint, and again for each input event.
            ForEachLive("OnGUI", false);
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.WaitsForEndOfFrame && !c.done)
                {
                    c.Step();
                }
            }
            foreach (var d in destroyQueue.ToArray())
            {
                if (Time.timeD >= d.due - 1e-6)
                {
                    destroyQueue.Remove(d);
                    Object.DestroyNow(d.obj);
                }
            }
            Input.OnFrameEnd();
            // Time moves by a fixed step of one over targetFrameRate, or one thirtieth when that
            // is zero or below, where Unity moves by the measured frame duration. For example, a
            // targetFrameRate of 60 gives 1/60 s per frame, so Run(1) runs about 60 frames.
            Time.Advance(1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30));
        }

        static bool Live(MonoBehaviour b)
        {
            return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
        }

        static void ForEachLive(string message, bool startFirst)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (Live(b) && (b.started || startFirst))
                {
                    if (!b.started)
                    {
                        b.started = true;
                        b.Call("Start");
                        if (!Live(b))
                        {
                            continue;
                        }
                    }
                    b.Call(message);
                }
            }
        }

        // Runs engine-called code like Unity: an exception is reported and the engine goes on.
        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                if (e is System.Reflection.TargetInvocationException && e.InnerException != null)
                {
                    e = e.InnerException;
                }
                if (OnException != null)
                {
                    OnException(e);
                }
                else
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    public static class Time
    {
        internal static double timeD;
        public static float time { get { return (float)timeD; } }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// In this stub this is the simulated clock, so it moves only when frames run. In Unity it
        /// reports real elapsed wall-clock time, whatever the frame count.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)timeD; } }
        public static int frameCount { get; private set; }

        internal static void Reset()
        {
            timeD = 0;
            frameCount = 0;
            deltaTime = 1f / 30f;
        }

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            timeD += dt;
            frameCount++;
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum UserAuthorization { WebCam = 1, Microphone = 2 }

    public static partial class Application
    {
        static string persistent;

        /// <summary>
        /// dataPath, platform and internetReachability can be set here so the host can prepare a
        /// run. In Unity they are read-only.
        /// </summary>
        public static string dataPath { get; set; }
        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
        public static string persistentDataPath
        {
            get { return persistent; }
            // Setting the path also creates the folder. Unity's persistentDataPath is read-only.
            set
            {
                persistent = value;
                if (!string.IsNullOrEmpty(value))
                {
                    Directory.CreateDirectory(value);
                }
            }
        }
        public static RuntimePlatform platform { get; set; }
        public static NetworkReachability internetReachability { get; set; }
        public static int targetFrameRate { get; set; }
        /// <summary>
        /// This is always false in this stub. Unity returns true when running inside the Editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool HasAuthorization { get; set; }

        internal static void Reset(string data, string persistentPath)
        {
            dataPath = data;
            persistentDataPath = persistentPath;
            platform = RuntimePlatform.Android;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            targetFrameRate = -1;
            HasAuthorization = true;
        }

        /// <summary>
        /// The mode is ignored and the operation is already complete in this stub, where Unity asks
        /// the user and finishes once they answer. HasUserAuthorization likewise returns one shared
        /// flag for every mode.
        /// </summary>
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode) { return new AsyncOperation { done = true }; }
        public static bool HasUserAuthorization(UserAuthorization mode) { return HasAuthorization; }
    }

    public static partial class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;

        /// <summary>
        /// The fullscreen argument is ignored here. Unity also switches the display mode.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen)
        {
            width = w;
            height = h;
        }
    }

    public class Logger
    {
        public bool logEnabled { get; set; } = true;
    }

    public static class Debug
    {
        public static Logger unityLogger { get; } = new Logger();

        static void Write(string prefix, object message)
        {
            if (unityLogger.logEnabled)
            {
                Console.Out.WriteLine(prefix + (message is null ? "Null" : message.ToString()));
            }
        }

        public static void Log(object message) { Write("", message); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
    }
}

namespace UnityEngine.SceneManagement
{

    public struct Scene
    {
        static readonly List<string> names = new List<string>();
        internal static Scene active;
        internal static Scene DontDestroy;
        internal readonly int handle;

        internal Scene(int handle) { this.handle = handle; }

        internal static void Reset()
        {
            names.Clear();
            DontDestroy = Create("DontDestroyOnLoad");
            active = Create("");
        }

        internal static Scene Create(string name)
        {
            names.Add(name);
            return new Scene(names.Count - 1);
        }

        public string name { get { return names[handle]; } }

        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return new List<GameObject>(EngineHost.Roots()).FindAll(g => g.sceneHandle == h).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
        public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
        public override bool Equals(object o) { return o is Scene s && s.handle == handle; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return Scene.active; }

        public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName); }

        // The load happens at the start of the next frame (Unity's LoadScene is deferred the same way).
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!EngineHost.scenes.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it is not in the build settings.");
                return null;
            }
            var op = new AsyncOperation { progressValue = 0.9f };
            EngineHost.pendingScene = (sceneName, op);
            return op;
        }

        internal static void Load(string sceneName)
        {
            foreach (GameObject g in EngineHost.Roots())
            {
                if (g.sceneHandle != Scene.DontDestroy.handle)
                {
                    Object.DestroyNow(g);
                }
            }
            Scene.active = Scene.Create(sceneName);
            EngineHost.Guard(EngineHost.scenes[sceneName]);
        }
    }
}
