// Stand-in for the Unity engine: the host's loop (one call per frame), time, input, screen, platform,
// logging, resources and scene loading.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>What the engine's player loop does, called by the host once per frame.</summary>
    public static class Host
    {
        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Object> pendingDestroy = new List<Object>();
        internal static bool inEndOfFrame;
        /// <summary>Exceptions the scripts threw inside the loop or an event; logged as Unity logs them.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        public static IEnumerable<GameObject> Roots { get { return roots.Where(r => !r.destroyed).ToList(); } }

        /// <summary>Drops every object and starts time, input and screen afresh, for a new scene.</summary>
        public static void Reset()
        {
            roots = new List<GameObject>();
            coroutines = new List<Coroutine>();
            pendingDestroy = new List<Object>();
            Errors.Clear();
            Physics.touching.Clear();
            Time.Reset();
            Input.Reset();
            Screen.width = 1480;
            Screen.height = 740;
            Application.platform = RuntimePlatform.LinuxPlayer;
            GL.wireframe = false;
            SceneManagement.SceneManager.loadedSceneIndex = -1;
        }

        /// <summary>Live objects depth-first in hierarchy order; with activeOnly, inactive subtrees are skipped.</summary>
        public static IEnumerable<GameObject> Objects(bool activeOnly)
        {
            List<GameObject> all = new List<GameObject>();
            foreach (GameObject r in Roots) Walk(r, activeOnly, all);
            return all;
        }
        static void Walk(GameObject go, bool activeOnly, List<GameObject> all)
        {
            if (go.destroyed || (activeOnly && !go.activeSelf)) return;
            all.Add(go);
            foreach (Transform child in go.transform) Walk(child.gameObject, activeOnly, all);
        }

        static List<MonoBehaviour> Behaviours()
        {
            return Objects(true).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
        }

        internal static void AwakeTree(GameObject root)
        {
            List<GameObject> all = new List<GameObject>();
            Walk(root, true, all);
            foreach (MonoBehaviour b in all.SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList())
            {
                if (b.awoken || !b.gameObject.activeInHierarchy) continue;
                b.awoken = true;
                Send(b, "Awake");
            }
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Calls a script's message method, public or private, as the engine does; errors are logged.</summary>
        internal static void Send(MonoBehaviour b, string message, params object[] args)
        {
            Type type = b.GetType();
            if (!methods.TryGetValue((type, message), out MethodInfo m))
            {
                m = null;
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == message && x.GetParameters().Length == args.Length);
                methods[(type, message)] = m;
            }
            if (m == null) return;
            try
            {
                m.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++) Frame();
        }

        public static void Frame()
        {
            Time.Advance();
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.started || !b.awoken || !b.isActiveAndEnabled) continue;
                b.started = true;
                Send(b, "Start");
            }
            // Physics steps exactly once per frame here, and no FixedUpdate message is ever sent;
            // Unity instead runs FixedUpdate and its fixed-step physics zero or more times per
            // frame.
            Physics.Step();
            Call("Update");
            RunCoroutines(false);
            Call("LateUpdate");
            foreach (UI.VerticalLayoutGroup g in Objects(true).SelectMany(go => go.components.OfType<UI.VerticalLayoutGroup>()).ToList())
                if (g.isActiveAndEnabled) g.Layout();
            foreach (Camera cam in Objects(true).Select(go => go.GetComponent<Camera>()).Where(c => c != null && c.enabled).ToList())
            {
                foreach (MonoBehaviour b in cam.gameObject.components.OfType<MonoBehaviour>().ToList())
                    if (b.isActiveAndEnabled) Send(b, "OnPreRender");
                foreach (MonoBehaviour b in cam.gameObject.components.OfType<MonoBehaviour>().ToList())
                    if (b.isActiveAndEnabled) Send(b, "OnPostRender");
            }
            inEndOfFrame = true;
            RunCoroutines(true);
            inEndOfFrame = false;
            DestroyPending();
            Input.EndFrame();
        }

        static void Call(string message)
        {
            foreach (MonoBehaviour b in Behaviours())
                if (b.started && b.isActiveAndEnabled) Send(b, message);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (!c.Alive) coroutines.Remove(c);
                else if (c.Due(endOfFrame)) c.Step();
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void DestroyPending()
        {
            List<Object> list = pendingDestroy;
            pendingDestroy = new List<Object>();
            foreach (Object o in list)
            {
                if (o.destroyed) continue;
                if (o is GameObject go)
                {
                    if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                    else roots.Remove(go);
                    MarkDestroyed(go);
                }
                else if (o is Component c)
                {
                    c.gameObject.components.Remove(c);
                    c.destroyed = true;
                }
                else o.destroyed = true;
            }
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            foreach (Transform child in go.transform) MarkDestroyed(child.gameObject);
        }

        /// <summary>A click on a button invokes onClick only when it is active and interactable; a toggle flips.</summary>
        public static bool Click(UI.Selectable s)
        {
            if (!s.gameObject.activeInHierarchy || !s.IsInteractable()) return false;
            try
            {
                if (s is UI.Button b) b.onClick.Invoke();
                else if (s is UI.Toggle t) t.isOn = !t.isOn;
                else return false;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }
    }

    public static class Time
    {
        public const float step = 0.02f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }
        internal static void Advance()
        {
            frameCount++;
            // Each frame adds exactly 0.02 to time. In Unity, deltaTime and time follow the real
            // time each frame took.
            deltaTime = step;
            time = frameCount * step;
        }
        internal static void Reset() { time = 0; deltaTime = 0; frameCount = 0; }
    }

    /// <summary>Device state, set by the host.</summary>
    public static class Input
    {
        static bool[] now = new bool[3];
        static bool[] before = new bool[3];
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }
        public static bool GetMouseButton(int button) { return now[button]; }
        public static bool GetMouseButtonDown(int button) { return now[button] && !before[button]; }
        public static bool GetMouseButtonUp(int button) { return !now[button] && before[button]; }
        /// <summary>
        /// An axis that was never set reads 0 here, and a set value comes back unchanged. Unity
        /// throws an ArgumentException for an axis missing from its input settings, and it smooths
        /// axes by their sensitivity and gravity.
        /// </summary>
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }

        public static void SetMouseButton(int button, bool down) { now[button] = down; }
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

        internal static void EndFrame() { before = (bool[])now.Clone(); }
        internal static void Reset()
        {
            now = new bool[3];
            before = new bool[3];
            axes.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size can be set here. In Unity, Screen.width and Screen.height are read-only and
        /// give the real window size.
        /// </summary>
        public static int width { get; set; } = 1480;
        public static int height { get; set; } = 740;
    }

    public enum RuntimePlatform { LinuxPlayer, Android }

    /// <summary>platform: the device the host runs on, which the host may set.</summary>
    public static class Application
    {
        /// <summary>
        /// This can be set here. Unity's Application.platform is read-only and reports the platform
        /// actually running.
        /// </summary>
        public static RuntimePlatform platform { get; set; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogException(Exception exception)
        {
            Host.Errors.Add(exception);
            Console.WriteLine(exception);
        }
    }

    /// <summary>Loads the blank placeholder image Resources/&lt;path&gt;.png beside the program.</summary>
    public static class Resources
    {
        public static string root = AppContext.BaseDirectory;

        /// <summary>
        /// Unity loads any asset type from Resources folders. Here only PNG files are read, so any
        /// T that a Texture2D or Sprite cannot be cast to comes back null.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(root, "Resources", path + ".png");
            if (!File.Exists(file)) return null;
            byte[] png = File.ReadAllBytes(file);
            // The PNG header's IHDR chunk holds width and height, big-endian, at bytes 16 and 20.
            int w = png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19];
            int h = png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23];
            Texture2D tex = new Texture2D(w, h);
            tex.name = Path.GetFileName(path);
            if (typeof(T) == typeof(Sprite))
            {
                Sprite s = Sprite.Create(tex, new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f), 100f);
                s.name = tex.name;
                return s as T;
            }
            return tex as T;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene last asked for; the other scenes are not part of this code.</summary>
        public static int loadedSceneIndex = -1;
        /// <summary>
        /// This only records the index. Unlike Unity, no scene is loaded and no object is
        /// destroyed, so Host.Roots still holds the current scene's objects.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) { loadedSceneIndex = sceneBuildIndex; }
    }
}
