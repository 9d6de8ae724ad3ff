/*
 * Moves a plant through three visual states when an effect reaches it. Construct hides every
 * non-particle descendant and shows the first. EffectStart waits in a coroutine for a time based
 * on the XY distance, then shows the second state. If that state has a Spine skeleton, the third
 * state appears when its animation completes.
 */
using System.Collections;
using System.Linq;
using Game.Entities.CustomComponents;
using Game.Interfaces;
using Game.Managers.GameManager;
using UnityEngine;
using Zenject;

namespace Game.Entities.Environment
{
    public class RevivingPlant : MapEntity, IEnvironmentEffect
    {
        [Inject]
        public void Construct(GamePauseManager gamePauseManager, Managers.GameManager.GameManager gameManager)
        {
            _gamePauseManager = gamePauseManager;
            _gameManager = gameManager;
            // Descendants of every depth are taken in hierarchy order, so indices 0 to 2 depend on
            // the prefab layout, and at least three are needed.
            _states = GetComponentsInChildren<Transform>().Where(x => x != transform).Where(x => x.GetComponent<ParticleSystem>() == null).Select(x =>
            {
                x.gameObject.SetActive(false);
                return x;
            }).ToArray();
            _states[0].gameObject.SetActive(true);
        }

        private Managers.GameManager.GameManager _gameManager;
        private Managers.GameManager.GamePauseManager _gamePauseManager;

        private Transform[] _states;

        public void EffectStart(Vector3 position)
        {
            StartCoroutine(_EffectStart(position));
        }

        private IEnumerator _EffectStart(Vector3 position)
        {
            float delay = Vector2.Distance(position, transform.position);
            while (delay > 0)
            {
                // The wait is distance / 2.8 seconds, so a plant 5.6 units away switches after
                // about 2 seconds and farther plants switch later.
                delay -= Time.deltaTime * 2.8f;
                yield return null;
            }

            _states[0].gameObject.SetActive(false);
            _states[1].gameObject.SetActive(true);
            var skeleton = _states[1].GetComponent<Spine.Unity.SkeletonAnimation>();
            if (skeleton)
            {
                var spineTrackEntry = skeleton.AnimationState.GetCurrent(0);
                spineTrackEntry.TrackTime = 0;
                spineTrackEntry.Complete += t =>
                {
                    for (int i = 0; i < _states[1].childCount; i++)
                    {
                        // Direct children get AutoDestroyParticle and are detached, so they
                        // outlive the hiding of state 1 and remove themselves once their particles
                        // stop.
                        _states[1].GetChild(i).gameObject.AddComponent<AutoDestroyParticle>();
                    }
                    
                    _states[1].DetachChildren();
                    _states[1].gameObject.SetActive(false);
                    _states[2].gameObject.SetActive(true);
                };
            }
        }
    }
}
