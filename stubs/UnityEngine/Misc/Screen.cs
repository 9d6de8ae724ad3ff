// Stand-in for UnityEngine.Screen, Resolution, SleepTimeout and Cursor (Unity engine): a virtual 1920x1080 screen whose size SetResolution changes.
using System;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        private const int DefaultWidth = 1920;
        private const int DefaultHeight = 1080;

        private static int s_Width = DefaultWidth;
        private static int s_Height = DefaultHeight;
        private static bool s_FullScreen = true;
        private static int s_SleepTimeout = SleepTimeout.SystemSetting;

        static Screen()
        {
            EngineLoop.Resetting += ResetState;
        }

        private static void ResetState()
        {
            s_Width = DefaultWidth;
            s_Height = DefaultHeight;
            s_FullScreen = true;
            s_SleepTimeout = SleepTimeout.SystemSetting;
        }

        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }
        public static bool fullScreen { get { return s_FullScreen; } set { s_FullScreen = value; } }

        public static int sleepTimeout { get { return s_SleepTimeout; } set { s_SleepTimeout = value; } }

        // Changes the virtual screen at once (the player and tests use it to try other sizes).
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            if (width <= 0 || height <= 0) throw new ArgumentException("Screen size must be positive.");
            s_Width = width;
            s_Height = height;
            fullScreen = fullscreen;
        }
    }

    public enum CursorMode
    {
        Auto = 0,
        ForceSoftware = 1,
    }

    public static class Cursor
    {
        /// <summary>
        /// The empty body ignores the texture, hotspot and mode, whereas Unity replaces the mouse
        /// cursor image.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
        }
    }
}
