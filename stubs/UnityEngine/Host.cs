// Stand-in for Unity's player loop, scenes, input, screen and time (plus the host-only Host class); the engine is not available here.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Host
    {
        static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static List<Object> pendingDestroys = new List<Object>();
        internal static string pendingScene;
        internal static int frame;

        public static float FrameStep = 1f / 30f;

        // Scene root objects in creation order.
        public static List<GameObject> Roots { get; } = new List<GameObject>();

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        // Screen pixels, origin bottom-left; a press or release shows in Input during the next RunFrame only.
        public static void SetPointer(float x, float y, bool down)
        {
            Input.mousePosition = new Vector3(x, y);
            Input.pressed |= down && !Input.held;
            Input.released |= !down && Input.held;
            Input.held = down;
        }

        public static void RunFrame()
        {
            frame++;
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject root in Roots)
            {
                behaviours.AddRange(root.GetComponentsInChildren<MonoBehaviour>());
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour != null && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.RunAwake();
                    if (!behaviour.started)
                    {
                        behaviour.started = true;
                        behaviour.Call("Start");
                    }
                    behaviour.Call("Update");
                }
            }
            while (pendingDestroys.Count > 0)
            {
                Object obj = pendingDestroys[0];
                pendingDestroys.RemoveAt(0);
                Object.DestroyNow(obj);
            }
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                foreach (GameObject root in Roots.ToArray())
                {
                    if (!root.keep)
                    {
                        Object.DestroyNow(root);
                    }
                }
                scenes[name]();
            }
            Input.pressed = Input.released = false;
        }

        // Destroys every object (OnDestroy called) and clears pending work, the pointer and the PlayerPrefs cache.
        public static void Reset()
        {
            foreach (GameObject root in Roots.ToArray())
            {
                Object.DestroyNow(root);
            }
            pendingDestroys.Clear();
            pendingScene = null;
            Input.pressed = Input.released = Input.held = false;
            Input.mousePosition = Vector3.zero;
            PlayerPrefs.values = null;
            Resources.cache.Clear();
        }
    }

    public static class Time
    {
        /// <summary>
        /// A fixed step set by Host.FrameStep, unlike Unity, where deltaTime is the measured time
        /// of the last frame.
        /// </summary>
        public static float deltaTime { get { return Host.FrameStep; } }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed defaults that change only through Host.SetScreen, unlike Unity, where these report
        /// the real window size.
        /// </summary>
        public static int width { get; internal set; } = 750;
        public static int height { get; internal set; } = 1334;
    }

    public static class Input
    {
        internal static bool pressed;
        internal static bool released;
        internal static bool held;

        public static Vector3 mousePosition { get; internal set; }

        /// <summary>
        /// Only button 0, the left button, ever reports; Unity also answers 1 and 2 for the right
        /// and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && pressed; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && released; }
        public static bool GetMouseButton(int button) { return button == 0 && held; }
    }

    public static class Debug
    {
        /// <summary>
        /// Messages go to standard error, unlike Unity, which writes them to its Console and log
        /// file.
        /// </summary>
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // At the end of the frame every object not kept by DontDestroyOnLoad is destroyed, then the registered builder runs.
        public static void LoadScene(string sceneName)
        {
            Host.pendingScene = sceneName;
        }
    }
}
