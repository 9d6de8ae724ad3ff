/*
 * Message fired when a wallpaper button is clicked or selected, carrying that button and its
 * wallpaper number.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Game.Managers.InputManager;
using Game.UI.Windows.Interfaces;

namespace Game.UI.Windows.Wallpapers
{
    public class ChangeCurrentWallpaperSignal
    {
        public Button Button;
        public int WallpaperNumber;
    }
}
