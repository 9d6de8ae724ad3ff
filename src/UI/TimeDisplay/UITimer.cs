/*
 * Shows the remaining time as minutes and seconds in a Text. It rewrites the text only when the
 * whole-second value changes, and never while the game is paused.
 */
using System;
using Game.Managers.GameManager;
using Game.Managers.ResourceManager;
using Game.Managers.TimeManager;
using Game.Systems.LocalizationSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.TimeDisplay
{
    public class UITimer : MonoBehaviour
    {
        private int _lastTime = -1;

        private Text _timer;
        private GamePauseManager _gamePauseManager;

        [Inject]
        public void Construct(Text timer, GamePauseManager gamePauseManager)
        {
            this._gamePauseManager = gamePauseManager;
            this._timer = timer;
            // The timer object stays active only when the game runs in the editor.
            this.gameObject.SetActive(Application.isEditor);
        }

        public void InitTime(int time)
        {
            // For 125 seconds this gives 5 seconds, padded to "05", and 2 minutes, so the text
            // reads "2:05".
            int seconds = time % 60;
            string secondsText = seconds < 10 ? "0" + seconds : seconds.ToString();
            this._timer.text = String.Format("{0}:{1}", time / 60, secondsText);
        }

        public void SetTime(int time)
        {
            if (this._gamePauseManager.IsPaused())
            {
                return;
            }

            // _lastTime starts at -1, so the first unpaused call always writes the text.
            if (this._lastTime != time)
            {
                this._lastTime = time;
                this.InitTime(this._lastTime);
            }
        }

        public void Disable()
        {
            this._timer.enabled = false;
        }
    }
}
