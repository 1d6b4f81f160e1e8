// Stand-in for UnityEngine.Input (Unity is not on this machine): the host sets the mouse, buttons, keys and
// touch count between frames; "Down"/"Up" hold only for the next frame the PlayerLoop runs.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _releaseAfterFrame = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }
        public static int touchCount { get; private set; }

        // --- host side ---

        public static void SetMouse(Vector3 position)
        {
            mousePosition = position;
        }

        public static void SetMouseButton(int button, bool pressed)
        {
            SetKey(KeyCode.Mouse0 + button, pressed);
        }

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && _held.Add(key))
                _down.Add(key);
            else if (!pressed && _held.Remove(key))
                _up.Add(key);
        }

        // Down (and held) for the next frame, released (Up) in the frame after.
        public static void PressKey(KeyCode key)
        {
            SetKey(key, true);
            _releaseAfterFrame.Add(key);
        }

        internal static void EndFrame()
        {
            _down.Clear();
            _up.Clear();
            foreach (KeyCode key in _releaseAfterFrame)
                SetKey(key, false);
            _releaseAfterFrame.Clear();
        }

        // --- game side ---

        public static bool GetKey(KeyCode key)
        {
            return _held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return _down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return _up.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return GetKey(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return GetKeyUp(KeyCode.Mouse0 + button);
        }
    }

    // The keys the game reads; the mouse buttons count from Mouse0, so it comes last.
    public enum KeyCode
    {
        Escape, BackQuote, Mouse0
    }
}
