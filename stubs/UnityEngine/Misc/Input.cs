// Stand-in for UnityEngine.Input, KeyCode, Touch and TouchPhase (Unity engine): input state fed by the player or tests (SetMousePosition, PressMouse, PressKey, BeginTouch...), seen from the next frame on.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Clear = 12,
        Return = 13,
        Pause = 19,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52,
        Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127,
        KeypadEnter = 271,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Insert = 277,
        Home = 278,
        End = 279,
        PageUp = 280,
        PageDown = 281,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289,
        F9 = 290, F10 = 291, F11 = 292, F12 = 293, F13 = 294, F14 = 295, F15 = 296,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329,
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
        Indirect = 1,
        Stylus = 2,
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
        public float radius { get; set; }
    }

    /// <summary>
    /// Input as the game reads it. The player and tests feed it with the stand-in calls SetMousePosition,
    /// PressMouse/ReleaseMouse, PressKey/ReleaseKey, ScrollMouse and BeginTouch/MoveTouch/EndTouch.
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
        private static Vector2 s_Scroll;
        private static int s_ScrollFrame = int.MinValue;

        static Input()
        {
            EngineLoop.Resetting += ResetState;
        }

        private static void ResetState()
        {
            s_Buttons.Clear();
            s_Fingers.Clear();
            s_MousePosition = Vector3.zero;
            s_Scroll = Vector2.zero;
            s_ScrollFrame = int.MinValue;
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

        /// <summary>Scroll wheel movement seen during the next frame.</summary>
        public static void ScrollMouse(Vector2 delta)
        {
            s_Scroll = s_ScrollFrame == NextFrame ? s_Scroll + delta : delta;
            s_ScrollFrame = NextFrame;
        }

        /// <summary>Puts a finger down (screen pixels).</summary>
        public static void BeginTouch(int fingerId, Vector2 position)
        {
            DropFinished();
            s_Fingers.RemoveAll(f => f.FingerId == fingerId);
            s_Fingers.Add(new FingerState
            {
                FingerId = fingerId,
                Position = position,
                PreviousPosition = position,
                BeganFrame = NextFrame
            });
        }

        public static void MoveTouch(int fingerId, Vector2 position)
        {
            FingerState f = LiveFinger(fingerId);
            if (f == null) return;
            if (f.MovedFrame != NextFrame) f.PreviousPosition = f.Position;
            f.Position = position;
            if (f.BeganFrame != NextFrame) f.MovedFrame = NextFrame;
            else f.PreviousPosition = position;
        }

        public static void EndTouch(int fingerId) { EndTouch(fingerId, false); }

        public static void CancelTouch(int fingerId) { EndTouch(fingerId, true); }

        private static void EndTouch(int fingerId, bool canceled)
        {
            FingerState f = LiveFinger(fingerId);
            if (f == null) return;
            f.EndFrame = Math.Max(NextFrame, f.BeganFrame + 1);
            f.Canceled = canceled;
        }

        // ---- Unity API ----

        public static Vector3 mousePosition { get { return s_MousePosition; } }

        public static Vector2 mouseScrollDelta { get { return s_ScrollFrame == Frame ? s_Scroll : Vector2.zero; } }

        public static bool mousePresent { get { return true; } }

        public static bool touchSupported { get { return false; } }

        public static bool multiTouchEnabled { get; set; } = true;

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

        public static bool anyKey
        {
            get
            {
                foreach (ButtonState s in s_Buttons.Values)
                {
                    if (IsHeld(s)) return true;
                }
                return false;
            }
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

        public static Touch GetTouch(int index)
        {
            List<Touch> list = CurrentTouches();
            if (index < 0 || index >= list.Count) throw new ArgumentException("Index out of bounds.");
            return list[index];
        }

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

        private static FingerState LiveFinger(int fingerId)
        {
            foreach (FingerState f in s_Fingers)
            {
                if (f.FingerId == fingerId && f.EndFrame == int.MaxValue) return f;
            }
            return null;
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
