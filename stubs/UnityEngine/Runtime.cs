// Stands in for Unity's runtime statics: Time, Input (Touch, TouchPhase, KeyCode), Application (RuntimePlatform),
// Debug and Handheld. The frame clock and the input are fed by EngineHost.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time, s_Unscaled;
        static float s_TimeScale = 1f;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// This counts only the dt values fed to Advance, unlike Unity, where it reads the real
        /// clock.
        /// </summary>
        public static float realtimeSinceStartup => (float)s_Unscaled;
        public static int frameCount { get; private set; }
        public static float timeScale { get => s_TimeScale; set => s_TimeScale = Math.Max(0f, value); }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            // Unlike Unity, deltaTime is not capped by a maximumDeltaTime, so a large dt passes
            // straight through.
            deltaTime = dt * s_TimeScale;
            s_Time += deltaTime;
            s_Unscaled += dt;
            frameCount++;
        }

        internal static void Reset()
        {
            s_Time = s_Unscaled = 0;
            deltaTime = unscaledDeltaTime = 0f;
            frameCount = 0;
            s_TimeScale = 1f;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode { Escape = 27 }

    /// <summary>Touch and key input of the current frame (what EngineHost fed before the Step).</summary>
    public static class Input
    {
        static HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_FedKeys = new HashSet<KeyCode>();
        static Touch[] s_Touches = new Touch[0], s_FedTouches = new Touch[0];

        public static int touchCount => s_Touches.Length;
        public static Touch GetTouch(int index) => s_Touches[index];
        /// <summary>A pressed key is down and up within the same frame.</summary>
        public static bool GetKeyUp(KeyCode key) => s_Keys.Contains(key);

        internal static void Feed(KeyCode key) => s_FedKeys.Add(key);
        internal static void Feed(Touch[] touches) => s_FedTouches = touches ?? new Touch[0];

        internal static void NextFrame()
        {
            s_Keys = s_FedKeys;
            s_FedKeys = new HashSet<KeyCode>();
            s_Touches = s_FedTouches;
            s_FedTouches = new Touch[0];
        }

        internal static void Reset()
        {
            s_Keys.Clear(); s_FedKeys.Clear();
            s_Touches = s_FedTouches = new Touch[0];
        }
    }

    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        /// <summary>StandIns.Settings.DataFolder, created when missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(StandIns.Settings.DataFolder);
                return StandIns.Settings.DataFolder;
            }
        }

        /// <summary>
        /// Always LinuxPlayer, whatever system runs the code.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Only logs the link, where Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);

        /// <summary>Logs and sets EngineHost.QuitRequested.</summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            EngineHost.QuitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => EngineHost.LogSink?.Invoke(Text(message));
        public static void LogWarning(object message) => Log("Warning: " + Text(message));
        public static void LogError(object message) => Log("Error: " + Text(message));
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) => Log("Exception: " + exception);

        static string Text(object message) => message is null ? "Null" : message.ToString();
    }

    public static class Handheld
    {
        /// <summary>
        /// Only logs, where Unity makes the device vibrate.
        /// </summary>
        public static void Vibrate() => Debug.Log("vibrate");
    }
}
