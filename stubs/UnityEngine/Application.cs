// Stand-in for the Unity engine (no rendering): Application, Debug, Cursor and CursorLockMode.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        // A 1x1 black PNG: there is no renderer to capture.
        static readonly byte[] blankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGNgAAAAAgABSK+kcQAAAABJRU5ErkJggg==");

        public static string dataPath => EngineHost.DataPath;

        /// <summary>
        /// Unlike Unity, which opens the address in the system browser, this stub only prints it
        /// and keeps it for the host to read.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
            EngineHost.LastOpenedUrl = url;
        }

        public static void Quit() => EngineHost.QuitRequested = true;
        public static void CaptureScreenshot(string filename) => File.WriteAllBytes(filename, blankPng);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
        public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }
}
