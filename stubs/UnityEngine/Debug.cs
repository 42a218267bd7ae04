// Stand-in for the Unity engine's Debug, UnityException, Application, Screen and SleepTimeout, written for this project's
// scripts; not the engine's code. Debug lines go to Engine.Output.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Engine.Output(Text(message)); }
        public static void LogWarning(object message) { Engine.Output("Warning: " + Text(message)); }
        public static void LogError(object message) { Engine.Output("Error: " + Text(message)); }
        public static void LogException(Exception e) { Engine.Output("Exception: " + e); }
        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
        public UnityException(string message, Exception inner) : base(message, inner) { }
    }

    public static class Application
    {
        /// <summary>
        /// These are writable fields here, set by Program.Start; in Unity, dataPath and
        /// persistentDataPath are read-only properties.
        /// </summary>
        public static string dataPath = Directory.GetCurrentDirectory();
        public static string persistentDataPath = Directory.GetCurrentDirectory();
        public static int targetFrameRate = -1;

        public static void Quit() { Engine.QuitRequested = true; }

        // The screen is blank: a PNG of blank pixels at the screen's size times superSize.
        public static void CaptureScreenshot(string filename) { CaptureScreenshot(filename, 1); }
        public static void CaptureScreenshot(string filename, int superSize)
        {
            if (superSize < 1) superSize = 1;
            var tex = new Texture2D(Screen.width * superSize, Screen.height * superSize);
            string path = Path.IsPathRooted(filename) ? filename : Path.Combine(Directory.GetCurrentDirectory(), filename);
            File.WriteAllBytes(path, tex.EncodeToPNG());
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1200;
        public static int height { get; private set; } = 800;
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        /// <summary>
        /// The change takes effect at once here; Unity applies a resolution change only after the
        /// current frame.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
        internal static void Reset() { width = 1200; height = 800; fullScreen = false; sleepTimeout = SleepTimeout.SystemSetting; }
    }
}
