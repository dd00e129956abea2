// Stand-in for the Unity engine (UnityEngine): Time, Application, Screen, Debug, Handheld, SystemInfo.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    // Game time, moved on only by the host through Advance, so a run is the same every time.
    public static class Time
    {
        /// <summary>
        /// Every Time value can be set here, while Unity's time, deltaTime, unscaledTime and
        /// frameCount are read-only and move on each frame by themselves.
        /// </summary>
        public static float time { get; set; }
        public static float deltaTime { get; set; }
        public static float unscaledTime { get; set; }
        public static float unscaledDeltaTime { get; set; }
        public static float realtimeSinceStartup { get; set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; set; }

        public static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            frameCount++;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
        WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public static class Application
    {
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
        public static string persistentDataPath { get; set; } = Path.Combine(Environment.CurrentDirectory, "persistent");
        public static string temporaryCachePath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-cache");
        public static string dataPath { get; set; } = Environment.CurrentDirectory;
        public static string version { get; set; } = "1.0";
        public static bool isEditor { get { return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static int targetFrameRate { get; set; } = -1;

        // Set by Quit; the host stops its loop when it sees it.
        public static bool quitRequested { get; set; }
        // Every URL the game asked to open, in order.
        public static readonly List<string> openedUrls = new List<string>();

        /// <summary>
        /// The process keeps running here, unlike Unity's player, which shuts down on Quit.
        /// </summary>
        public static void Quit() { quitRequested = true; }
        /// <summary>
        /// No browser is opened here, unlike Unity, which hands the URL to the system.
        /// </summary>
        public static void OpenURL(string url) { openedUrls.Add(url); }
    }

    public static class Screen
    {
        public static int width { get; set; } = 960;
        public static int height { get; set; } = 640;
        public static float dpi { get; set; } = 160f;
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        /// <summary>
        /// The context object is dropped here; Unity uses it to point at that object in the editor
        /// console.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
    }

    public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }
    public enum FullScreenMovieScalingMode { None = 0, AspectFit = 1, AspectFill = 2, Fill = 3 }

    public static class Handheld
    {
        // Every movie the game asked to play, in order; playing returns at once.
        public static readonly List<string> playedMovies = new List<string>();
        public static int vibrateCount { get; private set; }

        public static bool PlayFullScreenMovie(string path) { playedMovies.Add(path); return true; }
        /// <summary>
        /// The colour, control and scaling arguments are ignored here, and every overload returns
        /// true.
        /// </summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor) { return PlayFullScreenMovie(path); }
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) { return PlayFullScreenMovie(path); }
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) { return PlayFullScreenMovie(path); }
        /// <summary>
        /// Nothing vibrates; the count only records the calls, unlike Unity on a phone.
        /// </summary>
        public static void Vibrate() { vibrateCount++; }
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static string deviceModel { get { return "PC"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
    }
}
