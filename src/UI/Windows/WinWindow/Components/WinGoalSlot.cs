/*
 * Shows one goal slot with an icon and a "Done" mark that fades in after a delay. Start finds the
 * children named "Icon" and "Done", so NewIcon and Done need Start to have run first.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace Game.UI.Windows.WinWindow.Components
{
    public class WinGoalSlot : MonoBehaviour
    {
        private Image _icon;
        private Image _done;
        private Coroutine _coroutine;

        private void Start()
        {
            _icon = transform.Find("Icon").GetComponent<Image>();
            _done = transform.Find("Done").GetComponent<Image>();
        }

        public void NewIcon(Sprite sprite)
        {
            _icon.sprite = sprite;
        }

        public void Done(float delay)
        {
            StartCoroutine(Animation(delay));
        }

        private IEnumerator Animation(float delay, float time = .5f)
        {
            // Hides the mark first, so it stays invisible for the whole delay.
            _done.color = new Color(_done.color.r, _done.color.g, _done.color.b, 0);
            // WaitForSeconds counts scaled time, so the delay stretches when Time.timeScale is
            // lowered.
            yield return new WaitForSeconds(delay);

            float currentTime = time;
            while(currentTime > 0)
            {
                // Alpha rises linearly from 0: with time 0.5 and 0.25 seconds left it is (0.5 -
                // 0.25) / 0.5 = 0.5.
                _done.color = new Color(_done.color.r, _done.color.g, _done.color.b, (time - currentTime) / time);
                currentTime -= Time.deltaTime;
                yield return null;
            }

            // The loop ends before alpha reaches exactly 1, so the final value is set here.
            _done.color = new Color(_done.color.r, _done.color.g, _done.color.b, 1);
        }

        private void OnDestroy()
        {
            if (_coroutine != null) {
                StopCoroutine(_coroutine);
            }
        }
    }
}
