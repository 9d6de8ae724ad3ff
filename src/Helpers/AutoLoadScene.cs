/*
 * Starts an asynchronous load of the scene named in SceneName when the component starts and, if a
 * Filler image is set, moves its fill amount with load progress each frame until the load is done.
 */
using System.Collections;
using Game.Systems.LocalizationSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Game.Helpers
{
    public class AutoLoadScene : MonoBehaviour
    {
        public string SceneName = "empty";
        private float _startProgress;
        private LocalizationSystem _localizationSystem;
        [SerializeField] private Text _loadingText;
        public Image Filler;

        public void Awake()
        {
            if (Filler != null)
                Filler.fillAmount = 0;
        }
        
        public IEnumerator Start()
        {
            var op = SceneManager.LoadSceneAsync(SceneName);

            if (Filler != null)
            {
                while (!op.isDone)
                {
                    var value = op.progress - _startProgress;
                    // Rescales progress to run 0 to 1 from _startProgress; nothing here assigns
                    // _startProgress, so it stays 0 and fill equals op.progress, e.g. 0.45 gives
                    // 0.45.
                    Filler.fillAmount = value / (1f - _startProgress);
                    yield return null;
                }
            }
            else
            {
                yield return op;
            }
        }
    }
}
