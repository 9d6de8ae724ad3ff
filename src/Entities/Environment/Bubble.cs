/*
 * Plays the "Bubbles" animation on the injected animator at random intervals. Construct sets the
 * animator's speed and draws the first wait. Each Update counts that wait down by frame time, and
 * once it reaches zero it replays the clip and draws a new wait.
 */
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

namespace Game.Entities.Environment
{
    /// <summary>
    /// Водяные пузыри
    /// </summary>
    public class Bubble : MapEntity
    {
        [SerializeField] private Settings _settings;
        private float _timeout = -1;

        private Animator _animator;

        protected override void Update()
        {
            if (_timeout <= 0)
            {
                _animator.Play("Bubbles");
                // Example: Time1 = 2 and Time2 = 5 give a replay every 2 to 5 seconds.
                _timeout = _settings.GetRandomTime();
            }
            else
            {
                _timeout -= UnityEngine.Time.deltaTime;
            }
        }

        [Inject]
        public void Construct(Animator animator)
        {
            _animator = animator;
            _animator.speed = _settings.Speed;
            _timeout = _settings.GetRandomTime();
        }

        [System.Serializable]
        public class Settings
        {
            public float Time1;
            public float Time2;
            public float Speed;

            public float GetRandomTime()
            {
                return Random.Range(Time1, Time2);
            }
        }
    }
}
