// Host-facing controls of the Unity engine stand-in (not Unity API): frames, main-loop posting, scenes, prefabs, device, input, logs, reset.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>Simulated length of one frame in seconds (Time.deltaTime).</summary>
        public static float FrameTime { get; set; } = 1f / 30f;

        public static bool IsEditor { get; set; }
        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.Android;
        public static string PersistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "UnityHost", "PersistentData");
        public static string StreamingAssetsPath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StreamingAssets");
        public static string Version { get; set; } = "1.0";
        public static int ScreenWidth { get; set; } = 1080;
        public static int ScreenHeight { get; set; } = 1920;
        public static float ScreenDpi { get; set; } = 440f;

        /// <summary>android.os.Build.MODEL; null makes new AndroidJavaObject(...) throw as off Android.</summary>
        public static string DeviceModel { get; set; } = "StandInDevice";

        /// <summary>What EventSystem.current.IsPointerOverGameObject() answers.</summary>
        public static bool PointerOverUI { get; set; }

        public static event Action<string, LogType> LogReceived;

        public static List<string> Logs { get; } = new List<string>();

        public static void RunFrame() => Engine.RunFrame();

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Engine.RunFrame();
            }
        }

        public static void RunFor(float seconds) => RunFrames((int)Math.Ceiling(seconds / FrameTime - 1e-4));

        public static bool RunUntil(Func<bool> done, float timeoutSeconds = 10)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                if (watch.Elapsed.TotalSeconds > timeoutSeconds)
                {
                    return false;
                }
                Engine.RunFrame();
                Thread.Sleep(2);
            }
            return true;
        }

        /// <summary>Runs the action on the main loop at the start of the next frame; callable from any thread.</summary>
        public static void Post(Action a)
        {
            lock (Engine.Posted)
            {
                Engine.Posted.Enqueue(a);
            }
        }

        public static void RegisterScene(int buildIndex, string name, Action<Scene> build) =>
            Engine.Scenes[buildIndex] = new KeyValuePair<string, Action<Scene>>(name, build);

        public static void LoadScene(int index) => Engine.LoadScene(index, LoadSceneMode.Single);

        public static GameObject NewPrefab(string name) => new GameObject(name) { _isPrefab = true };

        public static Touch MakeTouch(int fingerId, Vector2 position, Vector2 deltaPosition, TouchPhase phase) =>
            new Touch(fingerId, position, deltaPosition, FrameTime, phase);

        /// <summary>The touches Input reports from now on, until the next call (no arguments: no touches).</summary>
        public static void SetTouches(params Touch[] touches) => Input._touches = touches ?? new Touch[0];

        public static void SetMouse(bool left, bool right)
        {
            Input._mouseButtons[0] = left;
            Input._mouseButtons[1] = right;
        }

        public static void SetAxis(string name, float value) => Input._axes[name] = value;

        public static void PressKey(KeyCode key) => Input._pendingKeys.Add(key);

        public static void SetLocation(float latitude, float longitude) => Input.location.Feed(latitude, longitude);

        internal static void Log(string message, LogType type)
        {
            lock (Logs)
            {
                Logs.Add(message);
            }
            LogReceived?.Invoke(message, type);
        }

        public static void Reset()
        {
            Engine.Reset();
            Input.Clear();
            PointerOverUI = false;
            PlayerPrefs.Clear();
            SceneManager.ClearSceneLoaded();
            lock (Logs)
            {
                Logs.Clear();
            }
            Vuforia.VuforiaHost.Reset();
        }
    }
}
