/*
 * Arguments of a generic popup: header, message and OK text, an analytics screen type, a sprite
 * and the OK callback.
 */
using System;
using Game.Systems.AnalyticsSystem;
using UnityEngine;

namespace Game.UI.Windows.GenericPopupWindow
{
    public struct GenericPopupWindowParams
    {
        public string HeaderText;
        public string MessageText;
        public string OkText;
        /// <summary>
        /// Left unset, ScreenType is Briefing, the member at 0.
        /// </summary>
        public EScreenType ScreenType;
        public Sprite Sprite;

        public Action OkCallback;
    }
}
