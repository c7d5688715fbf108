// Stand-in for Unity's Time and Input: game time and the touch/keys, both driven by the host frame by frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeValue;
        internal static double fixedTimeValue;
        internal static int frameCountValue;
        internal static bool inFixedStep;
        private static float frameDeltaTime;
        private static float frameUnscaledDeltaTime;
        private static float fixedStep = 0.02f;
        private static float scale = 1f;

        /// <summary>The frame time × timeScale (the fixed step inside FixedUpdate).</summary>
        public static float deltaTime => inFixedStep ? fixedStep : frameDeltaTime;
        public static float unscaledDeltaTime => frameUnscaledDeltaTime;
        public static float time => (float)(inFixedStep ? fixedTimeValue : timeValue);

        public static float fixedDeltaTime
        {
            get { return fixedStep; }
            set { fixedStep = Math.Max(value, 0.0001f); }
        }

        public static float timeScale
        {
            get { return scale; }
            set { scale = Math.Max(value, 0f); }
        }

        internal static void BeginFrame(float dt)
        {
            frameCountValue++;
            frameUnscaledDeltaTime = dt;
            frameDeltaTime = dt * scale;
            timeValue += frameDeltaTime;
        }

        internal static void Reset()
        {
            timeValue = fixedTimeValue = 0;
            frameCountValue = 0;
            inFixedStep = false;
            frameDeltaTime = frameUnscaledDeltaTime = 0f;
            fixedStep = 0.02f;
            scale = 1f;
        }
    }

    /// <summary>Mouse button 0 (the touch) and keys as the host sets them; a down edge lasts one frame.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static bool hostDown, pendingDown;
        private static bool held, downEdge;
        private static Vector3 pointer;

        public static bool multiTouchEnabled;
        public static Vector3 mousePosition => pointer;

        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && downEdge;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        internal static void Set(bool down, Vector3 position)
        {
            pointer = position;
            if (down && !hostDown)
            {
                pendingDown = true;
            }
            hostDown = down;
        }

        /// <summary>A press and release between two frames still shows as one frame held.</summary>
        internal static void BeginFrame()
        {
            downEdge = pendingDown;
            held = hostDown || downEdge;
            pendingDown = false;
            keysDown.Clear();
            keysDown.UnionWith(pendingKeys);
            pendingKeys.Clear();
        }

        internal static void Reset()
        {
            hostDown = pendingDown = held = downEdge = false;
            pointer = default(Vector3);
            pendingKeys.Clear();
            keysDown.Clear();
        }
    }
}
