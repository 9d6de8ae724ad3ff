// Stand-in for UnityEngine.Input, KeyCode, Touch and TouchPhase (Unity engine): input state fed by the player or tests (SetMousePosition, PressMouse, PressKey...), seen from the next frame on.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        F11 = 292,
        Mouse0 = 323,
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4,
    }

    public enum TouchType
    {
        Direct = 0,
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public TouchType type { get; set; }
        public float pressure { get; set; }
    }

    /// <summary>
    /// Input as the game reads it. The player and tests feed it with the stand-in calls SetMousePosition,
    /// PressMouse/ReleaseMouse and PressKey/ReleaseKey.
    /// A change made between frames (or during one) is seen from the next frame: GetMouseButtonDown /
    /// GetKeyDown / TouchPhase.Began are true during that one frame only, then the button reads as held.
    /// </summary>
    public static class Input
    {
        private sealed class ButtonState
        {
            public bool Held;
            public int DownFrame = int.MinValue;
            public int UpFrame = int.MinValue;
        }

        private sealed class FingerState
        {
            public int FingerId;
            public Vector2 Position;
            public Vector2 PreviousPosition;
            public int BeganFrame;
            public int MovedFrame = int.MinValue;
            public int EndFrame = int.MaxValue;
            public bool Canceled;
            public int TapCount = 1;
        }

        private static readonly Dictionary<KeyCode, ButtonState> s_Buttons = new Dictionary<KeyCode, ButtonState>();
        private static readonly List<FingerState> s_Fingers = new List<FingerState>();
        private static Vector3 s_MousePosition;

        static Input()
        {
            EngineLoop.Resetting += ResetState;
        }

        private static void ResetState()
        {
            s_Buttons.Clear();
            s_Fingers.Clear();
            s_MousePosition = Vector3.zero;
        }

        // The frame being run now (during a frame) or the last one run (between frames).
        private static int Frame { get { return Time.s_FrameCount; } }

        // The first frame that sees a change made now.
        private static int NextFrame { get { return Time.s_FrameCount + 1; } }

        // ---- stand-in feeding API ----

        /// <summary>Moves the mouse pointer (screen pixels, origin bottom-left).</summary>
        public static void SetMousePosition(Vector3 position)
        {
            s_MousePosition = new Vector3(position.x, position.y, 0f);
        }

        public static void PressMouse(int button) { PressKey(MouseKey(button)); }

        public static void ReleaseMouse(int button) { ReleaseKey(MouseKey(button)); }

        public static void PressKey(KeyCode key)
        {
            ButtonState s = State(key);
            if (s.Held) return;
            s.Held = true;
            s.DownFrame = NextFrame;
        }

        public static void ReleaseKey(KeyCode key)
        {
            ButtonState s = State(key);
            if (!s.Held) return;
            s.Held = false;
            s.UpFrame = NextFrame;
        }

        // ---- Unity API ----

        public static Vector3 mousePosition { get { return s_MousePosition; } }

        public static bool GetMouseButton(int button) { return GetKey(MouseKey(button)); }

        public static bool GetMouseButtonDown(int button) { return GetKeyDown(MouseKey(button)); }

        public static bool GetMouseButtonUp(int button) { return GetKeyUp(MouseKey(button)); }

        public static bool GetKey(KeyCode key)
        {
            ButtonState s;
            if (!s_Buttons.TryGetValue(key, out s)) return false;
            return IsHeld(s);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            ButtonState s;
            return s_Buttons.TryGetValue(key, out s) && s.DownFrame == Frame;
        }

        public static bool GetKeyUp(KeyCode key)
        {
            ButtonState s;
            return s_Buttons.TryGetValue(key, out s) && s.UpFrame == Frame;
        }

        public static bool anyKeyDown
        {
            get
            {
                int frame = Frame;
                foreach (ButtonState s in s_Buttons.Values)
                {
                    if (s.DownFrame == frame) return true;
                }
                return false;
            }
        }

        public static int touchCount { get { return CurrentTouches().Count; } }

        public static Touch[] touches { get { return CurrentTouches().ToArray(); } }

        // ---- internals ----

        private static KeyCode MouseKey(int button)
        {
            if (button < 0 || button > 6) throw new ArgumentException("Invalid mouse button index.");
            return KeyCode.Mouse0 + button;
        }

        private static ButtonState State(KeyCode key)
        {
            ButtonState s;
            if (!s_Buttons.TryGetValue(key, out s))
            {
                s = new ButtonState();
                s_Buttons[key] = s;
            }
            return s;
        }

        // Held as seen in the current frame: the press is visible and the release is not yet.
        private static bool IsHeld(ButtonState s)
        {
            int frame = Frame;
            if (s.DownFrame > frame) return false;
            if (s.Held) return true;
            return s.UpFrame > frame && s.UpFrame > s.DownFrame;
        }

        private static void DropFinished()
        {
            int frame = Frame;
            s_Fingers.RemoveAll(f => f.EndFrame < frame);
        }

        private static List<Touch> CurrentTouches()
        {
            int frame = Frame;
            DropFinished();
            var list = new List<Touch>();
            foreach (FingerState f in s_Fingers)
            {
                if (f.BeganFrame > frame) continue;
                TouchPhase phase;
                if (f.EndFrame <= frame) phase = f.Canceled ? TouchPhase.Canceled : TouchPhase.Ended;
                else if (f.BeganFrame == frame) phase = TouchPhase.Began;
                else if (f.MovedFrame == frame) phase = TouchPhase.Moved;
                else phase = TouchPhase.Stationary;
                Vector2 delta = f.MovedFrame == frame ? f.Position - f.PreviousPosition : Vector2.zero;
                list.Add(new Touch
                {
                    fingerId = f.FingerId,
                    position = f.Position,
                    rawPosition = f.Position,
                    deltaPosition = delta,
                    deltaTime = Time.deltaTime,
                    tapCount = f.TapCount,
                    phase = phase,
                    type = TouchType.Direct,
                    pressure = 1f,
                });
            }
            return list;
        }
    }
}
