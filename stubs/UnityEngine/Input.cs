// Stand-in for UnityEngine.Input, Touch, TouchPhase and KeyCode (Unity engine); fed by Host.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static Touch[] _touches = new Touch[0];
        internal static readonly bool[] _mouseButtons = new bool[3];
        internal static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        internal static readonly HashSet<KeyCode> _pendingKeys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();

        public static int touchCount => _touches.Length;

        public static LocationService location { get; } = new LocationService();

        public static Touch GetTouch(int index) => _touches[index];

        public static bool GetMouseButton(int button) => button >= 0 && button < _mouseButtons.Length && _mouseButtons[button];

        /// <summary>
        /// An axis that was never set gives 0 here, whereas Unity throws an ArgumentException for
        /// an axis not set up in the Input Manager.
        /// </summary>
        public static float GetAxis(string axisName) => _axes.TryGetValue(axisName, out float value) ? value : 0f;

        public static bool GetKeyDown(KeyCode key) => _keysDown.Contains(key);

        internal static void BeginFrame()
        {
            _keysDown.UnionWith(_pendingKeys);
            _pendingKeys.Clear();
            location.Tick();
        }

        internal static void EndFrame() => _keysDown.Clear();

        internal static void Clear()
        {
            _touches = new Touch[0];
            for (int i = 0; i < _mouseButtons.Length; i++)
            {
                _mouseButtons[i] = false;
            }
            _axes.Clear();
            _pendingKeys.Clear();
            _keysDown.Clear();
            location.Clear();
        }
    }

    public struct Touch
    {
        internal Touch(int fingerId, Vector2 position, Vector2 deltaPosition, float deltaTime, TouchPhase phase)
        {
            this.fingerId = fingerId;
            this.position = position;
            this.deltaPosition = deltaPosition;
            this.deltaTime = deltaTime;
            this.phase = phase;
        }

        public int fingerId { get; }
        public Vector2 position { get; }
        public Vector2 deltaPosition { get; }
        public float deltaTime { get; }
        public TouchPhase phase { get; }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended
    }

    public enum KeyCode
    {
        /// <summary>
        /// Only T is defined here; Unity's KeyCode has many more members.
        /// </summary>
        T = 116
    }
}
