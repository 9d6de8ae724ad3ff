/*
 * Shows a puzzle's full picture only once that puzzle is done. On injection it reads a variant
 * number from the object's name and the level from the active save's display name, then hides the
 * sprite if the puzzle manager reports that puzzle unfinished. Complete later fades the sprite
 * back in.
 */
using Game.Managers.PuzzleManager;
using Game.Managers.SaveManager.Interfaces;
using System.Collections;
using UnityEngine;
using Zenject;

namespace Game.Entities.Puzzle
{
    class JigsawFullImage : MonoBehaviour
    {
        private PuzzleManager      _puzzleManager;
        private ISaveManager       _saveManager;

        [Inject]
        public void Construct(ISaveManager saveManager, PuzzleManager puzzleManager)
        {
            _puzzleManager = puzzleManager;
            _saveManager   = saveManager;
            // The variant is the text before the first underscore, so a name like "3_full" gives
            // 3; a name not starting with an integer makes int.Parse throw.
            int _variant   = int.Parse((name.Split(new char[] { '_' }))[0]);
            string _level  = _saveManager.GetActiveStorageReference().DisplayName;
            if (!_puzzleManager.IsPuzzleCompleted(_level, _variant))
            {
                this.GetComponent<SpriteRenderer>().color = new Color(1,1,1,0);
            }
        }

        public void Complete()
        {
            StartCoroutine(_Complete());
        }

        public IEnumerator _Complete()
        {
            var sprite = this.GetComponent<SpriteRenderer>();
            float alpha = 0;
            sprite.color = new Color(1, 1, 1, alpha);
            while (alpha < 1)
            {
                // Alpha grows by frame time, so the fade from 0 to 1 takes about one second; the
                // clamp lands it exactly on 1, which ends the loop.
                alpha += Time.deltaTime;
                alpha = Mathf.Clamp01(alpha);
                sprite.color = new Color(1, 1, 1, alpha);
                yield return null;
            }
        }
    }
}
