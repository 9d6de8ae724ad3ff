/*
 * Shows elapsed time as text in the first child Text component, redrawn every frame from the
 * seconds since the application started. All three SetTime overloads convert their input to
 * seconds and share one formatter.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.MainMenu.TimePanel
{
    public class UITimePanel : MonoBehaviour
    {
        private Text _textTime;

        private void Awake()
        {
            _textTime = GetComponentInChildren<Text>();

            // The value set here is replaced by the first Update.
            SetTime(10,53, 16);
        }

        private void Update()
        {
            SetTime(Time.realtimeSinceStartup);
        }

        // Updating time panel. Time in seconds
        public void SetTime(float seconds)
        {
            _textTime.text = TimeToString(seconds);
        }
        
        // Updating time panel. Time in minutes
        public void SetTime(int minutes, int seconds)
        {
            _textTime.text = TimeToString(minutes * 60 + seconds);
        }
        
        // Updating time panel. Time in hours
        public void SetTime(int hours, int minutes, int seconds)
        {
            _textTime.text = TimeToString(hours * 3600 + minutes * 60 + seconds);
        }

        // Format to string
        private static string TimeToString(float time)
        {
            // The cast applies to time before the division, so fractions are dropped. For example,
            // 3725.5 gives 1 hour, a remainder of 125, 2 minutes and 5 seconds, printed as
            // "1:02:05". Under an hour the hour part is left out, so 65 prints as "01:05".
            int hours = (int) time / 3600;
            int remainder = (int) time - hours * 3600;
            int minutes = remainder / 60;
            remainder = remainder - minutes * 60;
            int seconds = remainder % 60;
            
            return (hours == 0 ? "" : hours + ":") + (minutes < 10 ? "0" + minutes + ":" : minutes + ":") +
                   (seconds < 10 ? "0" + seconds : seconds.ToString());
        }
    }
}
