/*
 * Map entity that shows build progress by switching on exactly one descendant object at a time,
 * and reports its bounds from the first child renderer or, without one, a unit box at its
 * position. Initialize must run before SetProgress; until then SetProgress returns without doing
 * anything.
 */
using System.Linq;
using Game.Entities.Interactable.Interfaces;
using Game.Helpers;
using UnityEngine;

namespace Game.Entities
{
    public class Foundation : MapEntity, IBounds
    {
        private Transform[] _transformsProgress;
        private Renderer _renderer;
        
        public override void Initialize()
        {
            base.Initialize();
            // Gathers every descendant transform, inactive ones included, except the root itself;
            // these are the progress stages that SetProgress indexes, and all start hidden.
            _transformsProgress = GetComponentsInChildren<Transform>(true).Where(x => x != transform).ToArray();
            _transformsProgress.ForEach(x => x.gameObject.SetActive(false));
            _renderer = GetComponentInChildren<Renderer>();
        }
        
        public void SetProgress(float progress)
        {
            if (_transformsProgress == null)
            {
                return;
            }

            progress = progress > 1.0f ? 1.0f : progress;
            _transformsProgress.ForEach(x => x.gameObject.SetActive(false));
            int numGames = _transformsProgress.Length;
            // Truncates to a stage index: with 5 stages, progress 0.6 gives (int)(0.6 * 4) = 2,
            // and since progress is capped at 1, only progress 1 reaches the last stage.
            int currentGameIndex = (int) (progress * (numGames - 1));
            _transformsProgress[currentGameIndex].gameObject.SetActive(true);
        }

        public Bounds GetBounds()
        {
            if (_renderer != null)
            {
                return _renderer.bounds;
            }

            return new Bounds(transform.position, Vector3.one);
        }
    }
}
