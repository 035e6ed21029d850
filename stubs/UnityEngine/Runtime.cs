// Stand-in for Unity's runtime services (UnityEngine Time, Random, Debug, Application, Input, KeyCode, Screen), written for this port.
using System;
using System.IO;
using StandIn;

namespace UnityEngine
{
    // Game time moves one fixed step a frame, so every run repeats.
    public static class Time
    {
        public static float time => (float)Engine.Now;
        public static double timeAsDouble => Engine.Now;
        public static float deltaTime => Engine.FrameTime;
        public static float unscaledTime => (float)Engine.Now;
        public static float unscaledDeltaTime => Engine.FrameTime;
        public static float smoothDeltaTime => Engine.FrameTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float realtimeSinceStartup => (float)Engine.Now;
        public static float timeSinceLevelLoad => (float)Engine.Now;
        public static int frameCount => Engine.frameCount;
        public static float timeScale { get; set; } = 1f;
    }

    // A small xorshift generator; InitState makes the sequence repeat.
    public static class Random
    {
        static uint s0, s1, s2, s3;

        static Random() { InitState(0); }

        public static void InitState(int seed)
        {
            uint x = (uint)seed;
            s0 = x = x * 1812433253u + 1u;
            s1 = x = x * 1812433253u + 1u;
            s2 = x = x * 1812433253u + 1u;
            s3 = x * 1812433253u + 1u;
        }

        static uint Next()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1; s1 = s2; s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        public static float value => (Next() & 0x7FFFFF) / (float)0x7FFFFF;
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive) return minInclusive;
            return minInclusive + (int)(Next() % (uint)(maxExclusive - minInclusive));
        }
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + value * (maxInclusive - minInclusive);
        public static Vector2 insideUnitCircle
        {
            get { float a = value * 2f * Mathf.PI, r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); }
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine("log: " + message);
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Console.Out.WriteLine("warning: " + message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => Error("error: " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception)
        {
            Error("error: " + exception.GetType().Name + ": " + exception.Message);
            Console.Error.WriteLine(exception);
        }
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogError(message); }

        static void Error(string line)
        {
            Console.Out.WriteLine(line);
            Engine.Errors.Add(line);
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public static class Application
    {
        public static string version
        {
            get
            {
                var v = (Engine.gameAssembly ?? System.Reflection.Assembly.GetEntryAssembly())?.GetName().Version;
                return v == null ? "0.0.0" : v.ToString(3);
            }
        }
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isMobilePlatform => false;
        public static string productName => "Repast";
        public static string companyName => "";
        public static string dataPath => AppContext.BaseDirectory;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string persistentDataPath
        {
            get
            {
                var config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
                if (string.IsNullOrEmpty(config))
                    config = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config");
                var path = Path.Combine(config, "unity3d", "Repast");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        public static void OpenURL(string url) => Console.Out.WriteLine("open: " + url);
        public static void Quit() { }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Mouse0 = 323, Mouse1, Mouse2
    }

    // Keys and clicks the start program sends are seen for one frame.
    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.keysNow.Contains(key);
        public static bool GetKeyUp(KeyCode key) => Engine.keysNow.Contains(key);
        public static bool GetKey(KeyCode key) => Engine.keysNow.Contains(key);
        public static bool GetMouseButtonUp(int button) => Engine.mouseNow.Contains(button);
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButton(int button) => false;
        public static bool anyKeyDown => Engine.keysNow.Count > 0;
        public static Vector3 mousePosition => Vector3.zero;
        public static Vector2 mouseScrollDelta => Vector2.zero;
        public static int touchCount => 0;
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
        public static float dpi => 96f;
    }
}
