/*
 * Sets the Windows desktop wallpaper for the current user. The image is copied to a new temp path,
 * the style is written to the HKCU Control Panel\Desktop registry key, and SystemParametersInfo
 * applies the new wallpaper, saves it to the user profile and broadcasts the change. Any exception
 * is logged and makes Set return false.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using UnityEngine;

namespace Game.Systems.Wallpapers
{
    public class WallpapersWin32
    {
        public static readonly uint SPI_SETDESKWALLPAPER = 20;

        public static readonly uint SPIF_UPDATEINIFILE   = 0x01;
        public static readonly uint SPIF_SENDWININICHANGE = 0x02;

        public enum Style : int
        {
            Tiled,
            Centered,
            Stretched
        }

        [DllImport("user32.dll", EntryPoint = "SystemParametersInfo")]
        public static extern int SystemParametersInfo(uint action, uint uParam, string vParam, uint winIni);

        public static bool Set(string filePath, Style style)
        {
            var result = false;
            try
            {
                // GetTempFileName already returns a full path, so Path.Combine yields that path
                // and ".jpg" is appended to it.
                var wallpaperFilePath = Path.Combine(Path.GetTempPath(), Path.GetTempFileName() + ".jpg");
                File.Copy(filePath, wallpaperFilePath);
                // OpenSubKey returns null if the key is missing; the SetValue calls then throw,
                // and the catch turns that into false.
                var key = Registry.CurrentUser.OpenSubKey(@"Control Panel\Desktop", true);

                // The values are written as strings: Stretched gives style 2 with no tiling,
                // Centered gives style 1 with no tiling, and Tiled or any other value gives style
                // 1 with tiling on.
                switch (style)
                {
                    case Style.Stretched :
                        key.SetValue(@"WallpaperStyle", 2.ToString());
                        key.SetValue(@"TileWallpaper", 0.ToString());
                        break;

                    case Style.Centered :
                        key.SetValue(@"WallpaperStyle", 1.ToString());
                        key.SetValue(@"TileWallpaper", 0.ToString());
                        break;

                    default :
                        key.SetValue(@"WallpaperStyle", 1.ToString());
                        key.SetValue(@"TileWallpaper", 1.ToString());
                        break;
                }

                // The flags ask Windows to save the setting in the user profile and notify running
                // applications of the change.
                SystemParametersInfo(SPI_SETDESKWALLPAPER, 0, wallpaperFilePath, SPIF_UPDATEINIFILE | SPIF_SENDWININICHANGE);
                result = true;
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }

            return result;
        }
    }
}
