// Stand-in for Unity's runtime services (UnityEngine Time, Random, Debug, Application, Input, KeyCode), written for this port.
using System;
using System.IO;
using StandIn;

namespace UnityEngine
{
    // Game time moves one fixed step a frame, so every run repeats.
    public static class Time
    {
        public static float time => (float)Engine.Now;
        public static float deltaTime => Engine.FrameTime;
        /// <summary>
        /// unscaledDeltaTime and realtimeSinceStartup both follow the fixed-step game clock here,
        /// not the real elapsed time that Unity reports for them.
        /// </summary>
        public static float unscaledDeltaTime => Engine.FrameTime;
        public static float realtimeSinceStartup => (float)Engine.Now;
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
    }

    public static class Debug
    {
        public static void LogWarning(object message) => Console.Out.WriteLine("warning: " + message);
        public static void LogError(object message) => Error("error: " + message);
        public static void LogException(Exception exception)
        {
            Error("error: " + exception.GetType().Name + ": " + exception.Message);
            Console.Error.WriteLine(exception);
        }

        static void Error(string line)
        {
            Console.Out.WriteLine(line);
            Engine.Errors.Add(line);
        }
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, WebGLPlayer = 17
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
        /// <summary>
        /// Always reports LinuxPlayer whatever system is running, whereas Unity reports the actual
        /// platform.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isPlaying => true;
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
    }

    public enum KeyCode
    {
        Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow
    }

    // Keys and clicks the start program sends are seen for one frame.
    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.keysNow.Contains(key);
        public static bool GetMouseButtonUp(int button) => Engine.mouseNow.Contains(button);
    }
}
