// A stand-in for the game engine, written for this project from its callers: not the engine's code.
// Time, device input set by the host, the screen, the application and the console.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        static float scaledDelta, unscaledDelta, fixedDelta = 0.02f, scale = 1f;
        internal static double timeExact, unscaledExact;
        internal static bool inFixedStep;

        public static float deltaTime { get { return inFixedStep ? fixedDelta : scaledDelta; } }
        public static float unscaledDeltaTime { get { return unscaledDelta; } }
        public static float fixedDeltaTime
        {
            get { return fixedDelta; }
            set { fixedDelta = value; }
        }
        public static float timeScale
        {
            get { return scale; }
            set { scale = value; }
        }
        public static float time { get { return (float)timeExact; } }
        public static float timeSinceLevelLoad { get; internal set; }

        internal static void Advance(float frame)
        {
            unscaledDelta = frame;
            scaledDelta = frame * scale;
            timeExact += scaledDelta;
            unscaledExact += frame;
            timeSinceLevelLoad += scaledDelta;
        }

        internal static void Reset()
        {
            scaledDelta = unscaledDelta = 0;
            fixedDelta = 0.02f;
            scale = 1f;
            timeExact = unscaledExact = 0;
            timeSinceLevelLoad = 0;
        }
    }

    /// <summary>
    /// Only these three keys exist in this stub.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Space = 32,
        A = 97,
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    // The host sets the device state; edges are taken at the start of each frame.
    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>();
        static readonly HashSet<string> heldLastFrame = new HashSet<string>();
        static readonly HashSet<string> down = new HashSet<string>();
        static readonly HashSet<string> up = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Touch[] touchList = new Touch[0];
        static string[] joysticks = new string[0];

        public static Vector3 mousePosition { get; private set; }
        public static Touch[] touches { get { return touchList; } }

        public static void SetKey(KeyCode key, bool pressed) { Set("key:" + key, pressed); }
        public static void SetButton(string name, bool pressed) { Set("button:" + name, pressed); }
        public static void SetAxis(string name, float value) { axes[name] = value; }
        public static void SetMouse(Vector3 position, bool leftDown)
        {
            mousePosition = position;
            Set("mouse:0", leftDown);
        }
        public static void SetTouches(Touch[] touches) { touchList = touches ?? new Touch[0]; }
        public static void SetJoystickNames(string[] names) { joysticks = names ?? new string[0]; }

        static void Set(string id, bool pressed)
        {
            if (pressed) { held.Add(id); }
            else { held.Remove(id); }
        }

        internal static void TakeEdges()
        {
            down.Clear();
            up.Clear();
            foreach (string id in held) { if (!heldLastFrame.Contains(id)) { down.Add(id); } }
            foreach (string id in heldLastFrame) { if (!held.Contains(id)) { up.Add(id); } }
            heldLastFrame.Clear();
            heldLastFrame.UnionWith(held);
        }

        internal static void Reset()
        {
            held.Clear();
            heldLastFrame.Clear();
            down.Clear();
            up.Clear();
            axes.Clear();
            touchList = new Touch[0];
            joysticks = new string[0];
            mousePosition = Vector3.zero;
        }

        public static bool GetKey(KeyCode key) { return heldLastFrame.Contains("key:" + key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains("key:" + key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains("key:" + key); }
        /// <summary>
        /// A button that was never set reads as not pressed, whereas Unity throws for a button name
        /// that is not set up.
        /// </summary>
        public static bool GetButtonDown(string name) { return down.Contains("button:" + name); }
        public static bool GetButtonUp(string name) { return up.Contains("button:" + name); }
        public static bool GetMouseButtonDown(int button) { return down.Contains("mouse:" + button); }
        public static bool GetMouseButtonUp(int button) { return up.Contains("mouse:" + button); }
        /// <summary>
        /// The raw value set by the host is returned, with no smoothing, and an unknown axis gives
        /// 0, whereas Unity throws an ArgumentException for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string name)
        {
            float value;
            return axes.TryGetValue(name, out value) ? value : 0f;
        }
        public static string[] GetJoystickNames() { return joysticks; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;

        /// <summary>
        /// The fullscreen argument is ignored.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, LinuxPlayer = 13 }

    public static class Application
    {
        /// <summary>
        /// Always false in this stub, and the platform is always reported as LinuxPlayer.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return false; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        /// <summary>
        /// The application's base directory is used, not Unity's data folder.
        /// </summary>
        public static string dataPath { get { return AppDomain.CurrentDomain.BaseDirectory; } }

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "persistent-data");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// OnApplicationQuit is sent at once, and the host only sees a flag.
        /// </summary>
        public static void Quit()
        {
            Engine.SendToAll("OnApplicationQuit");
            Engine.quit = true;
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Always true here, and LogWarning prints exactly like Log.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine(message); }
    }
}
