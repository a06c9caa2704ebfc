// Stand-in for Unity's screen and quality settings (the Unity engine is not here): a windowed 1920x1080 desktop
// screen and six quality levels; what the game sets is kept.
using System;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        static Screen()
        {
            Defaults();
            Engine.ResetHooks += Defaults;
        }

        static void Defaults()
        {
            width = 1920;
            height = 1080;
            fullScreen = false;
            sleepTimeout = SleepTimeout.SystemSetting;
        }

        public static int width { get; private set; }
        public static int height { get; private set; }
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; }

        public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }

        public static Resolution[] resolutions
        {
            get
            {
                return new[]
                {
                    new Resolution { width = 1280, height = 720 }, new Resolution { width = 1600, height = 900 },
                    new Resolution { width = 1920, height = 1080 }
                };
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // In this stub the new size applies at once. Unity applies a resolution change only
            // when the current frame has finished.
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        /// <summary>
        /// This is internal here, while Unity's SleepTimeout.SystemSetting is public. Both stand
        /// for -2.
        /// </summary>
        internal const int SystemSetting = -2;
    }

    public static class QualitySettings
    {
        static int level;

        static QualitySettings()
        {
            level = DefaultLevel;
            Engine.ResetHooks += () => level = DefaultLevel;
        }

        const int DefaultLevel = 3;

        public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }

        public static int GetQualityLevel() { return level; }

        public static void SetQualityLevel(int index) { level = Math.Clamp(index, 0, names.Length - 1); }
    }
}
