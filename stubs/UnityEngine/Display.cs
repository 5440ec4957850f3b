// Stand-in for UnityEngine's Screen, Resolution and Cursor (plain engine stand-in): a screen size and mode set with Screen.SetResolution and Screen.fullScreen (1920x1080 windowed by default), kept between runs in the player's PlayerPrefs as the engine keeps them, and a cursor that keeps the texture and hotspot last set so the host can read them; nothing is shown.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CursorMode { Auto = 0, ForceSoftware = 1 }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen
    {
        static readonly int[,] standardSizes = { { 1280, 720 }, { 1366, 768 }, { 1600, 900 }, { 1920, 1080 }, { 2560, 1440 } };

        const string WidthKey = "Screenmanager Resolution Width", HeightKey = "Screenmanager Resolution Height", FullScreenKey = "Screenmanager Is Fullscreen mode";

        /// <summary>In pixels.</summary>
        public static int width { get { return PlayerPrefs.GetInt(WidthKey, 1920); } }
        public static int height { get { return PlayerPrefs.GetInt(HeightKey, 1080); } }
        /// <summary>False by default: the host is a console, not a full-screen window.</summary>
        public static bool fullScreen { get { return PlayerPrefs.GetInt(FullScreenKey, 0) != 0; } set { PlayerPrefs.SetInt(FullScreenKey, value ? 1 : 0); } }
        public static float dpi { get { return 96f; } }

        /// <summary>The usual monitor sizes plus the current one, smallest first.</summary>
        public static Resolution[] resolutions
        {
            get
            {
                var list = new List<Resolution>();
                for (int i = 0; i < standardSizes.GetLength(0); i++)
                    list.Add(new Resolution { width = standardSizes[i, 0], height = standardSizes[i, 1], refreshRate = 60 });
                if (!list.Any(r => r.width == width && r.height == height))
                    list.Add(new Resolution { width = width, height = height, refreshRate = 60 });
                return list.OrderBy(r => r.width).ThenBy(r => r.height).ToArray();
            }
        }

        /// <summary>Sets the screen size (the host calls this too, to choose the size the game sees).</summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            PlayerPrefs.SetInt(WidthKey, width);
            PlayerPrefs.SetInt(HeightKey, height);
            fullScreen = fullscreen;
        }
    }

    public static class Cursor
    {
        /// <summary>For the host: the texture last given to SetCursor (null is the system arrow).</summary>
        public static Texture2D texture { get; private set; }
        /// <summary>For the host: the hotspot last given to SetCursor.</summary>
        public static Vector2 hotspot { get; private set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Cursor.texture = texture;
            Cursor.hotspot = hotspot;
        }
    }
}
