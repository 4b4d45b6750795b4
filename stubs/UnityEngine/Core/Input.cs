// Stand-in for UnityEngine.Input: touches, keys and the mouse are fed by the Runner or a test through the
// stand-in-only setters (SetTouches, SetKeyDown, SetMouse); the game reads them through the Unity API.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public Touch(int fingerId, Vector2 position, Vector2 deltaPosition, TouchPhase phase) : this()
        {
            this.fingerId = fingerId;
            this.position = position;
            this.deltaPosition = deltaPosition;
            this.phase = phase;
            // The tap count is fixed at 1 in this stub, while Unity counts quick repeated taps.
            tapCount = 1;
        }

        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public sealed class Input
    {
        private static Touch[] sTouches = new Touch[0];
        private static Touch[] sNextTouches;
        private static readonly HashSet<KeyCode> sPendingDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> sDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> sUp = new HashSet<KeyCode>();
        private static Vector3 sMousePosition;
        private static Vector3 sLastMousePosition;
        private static bool sMouseHeld;
        private static bool sNextMouseHeld;
        private static bool sMouseDown;

        // Stand-in only: the touches of the next frame (they last one frame; set them again for the next).
        public static void SetTouches(params Touch[] touches)
        {
            sNextTouches = touches ?? new Touch[0];
        }

        // Stand-in only: the key goes down in the next frame and up in the one after.
        public static void SetKeyDown(KeyCode key)
        {
            sPendingDown.Add(key);
        }

        // Stand-in only: the mouse position and whether button 0 is held, from the next frame on.
        public static void SetMouse(Vector3 position, bool down)
        {
            sMousePosition = position;
            sNextMouseHeld = down;
        }

        internal static void Reset()
        {
            sTouches = new Touch[0];
            sNextTouches = null;
            sPendingDown.Clear();
            sDown.Clear();
            sUp.Clear();
            sMousePosition = Vector3.zero;
            sLastMousePosition = Vector3.zero;
            sMouseHeld = sNextMouseHeld = sMouseDown = false;
        }

        internal static void BeginFrame()
        {
            sTouches = sNextTouches ?? new Touch[0];
            sNextTouches = null;
            sUp.Clear();
            sUp.UnionWith(sDown);
            sDown.Clear();
            sDown.UnionWith(sPendingDown);
            sPendingDown.Clear();
            sMouseDown = sNextMouseHeld && !sMouseHeld;
            sMouseHeld = sNextMouseHeld;
        }

        internal static void EndFrame()
        {
            sLastMousePosition = sMousePosition;
        }

        public static int touchCount
        {
            get { return sTouches.Length; }
        }

        public static Touch[] touches
        {
            get { return (Touch[])sTouches.Clone(); }
        }

        public static Touch GetTouch(int index)
        {
            return sTouches[index];
        }

        public static bool GetKey(KeyCode key)
        {
            return sDown.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return sUp.Contains(key);
        }

        public static Vector3 mousePosition
        {
            get { return sMousePosition; }
        }

        public static bool GetMouseButton(int button)
        {
            // Only button 0 is tracked, while Unity also reports the right and middle buttons, 1
            // and 2.
            return button == 0 && sMouseHeld;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && sMouseDown;
        }

        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Mouse X":
                    return (sMousePosition.x - sLastMousePosition.x) * 0.1f;
                case "Mouse Y":
                    return (sMousePosition.y - sLastMousePosition.y) * 0.1f;
                case "Horizontal":
                    // This gives -1, 0 or 1 at once from the keys, without the smoothing that
                    // Unity's input manager applies to these axes.
                    return (GetKey(KeyCode.D) || GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.A) || GetKey(KeyCode.LeftArrow) ? 1f : 0f);
                case "Vertical":
                    return (GetKey(KeyCode.W) || GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.S) || GetKey(KeyCode.DownArrow) ? 1f : 0f);
                default:
                    // An unknown axis name gives 0 here, while Unity throws an ArgumentException
                    // for an axis that is not set up.
                    return 0f;
            }
        }
    }
}
