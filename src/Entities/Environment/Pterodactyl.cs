/*
 * Moves a decoration across the map in repeated flights. Each cycle waits a random time from
 * Settings, then places it at a random point on one border line. It then moves in a straight line
 * at Speed to a random point on the opposite border, in the fixed Direction, before waiting again.
 * All updates, base.Update included, stop while the game is paused outside the Victory and
 * PreGameplay states.
 */
using System;
using Game.Managers.GameManager;
using Spine.Unity;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

namespace Game.Entities.Environment
{
    public class Pterodactyl : MapEntity
    {
        public enum EDirection
        {
            Left,
            Right,
        }
        
        public enum EState
        {
            Stay,
            Fly,
        }
        
        [Serializable]
        public class Settings
        {
            public float Time1;
            public float Time2;
            public Vector3 LeftBorder1;
            public Vector3 LeftBorder2;

            public Vector3 RightBorder1;
            public Vector3 RightBorder2;
            
            public float GetRandomTime()
            {
                return Random.Range(Time1, Time2);
            }

            public Vector3 GetPointOnLeftBorder()
            {
                return BetweenTwoVectors(LeftBorder1, LeftBorder2);
            }
            
            public Vector3 GetPointOnRightBorder()
            {
                return BetweenTwoVectors(RightBorder1, RightBorder2);
            }

            /// <summary>
            /// Returns a random point on the segment between the two vectors: with rnd 0.25 it is
            /// 0.25 of vector1 plus 0.75 of vector2.
            /// </summary>
            private static Vector3 BetweenTwoVectors(Vector3 vector1, Vector3 vector2)
            {
                var rnd = Random.value;
                return vector1 * rnd + vector2 * (1 - rnd);
            }
        }

        public float Speed = 15;
        public EDirection Direction;
        public Settings Setting;
        
        private Vector3 _targetPosition;
        private Vector3 _startPosition;
        private float _currentTime;
        private float _epsilon = .1f;
        private EState _state;

        private Managers.GameManager.GameManager _gameManager;
        private Managers.GameManager.GamePauseManager _gamePauseManager;

        private SpriteRenderer _spriteRenderer;
        private SkeletonAnimation _skeletonAnimation;
        

        [Inject]
        public void Construct(GamePauseManager gamePauseManager, Managers.GameManager.GameManager gameManager, SpriteRenderer spriteRenderer, SkeletonAnimation skeletonAnimation)
        {
            _gamePauseManager = gamePauseManager;
            _gameManager = gameManager;
            _skeletonAnimation = skeletonAnimation;
            _spriteRenderer = spriteRenderer;

            // The skeleton is flipped in X only for Right, so Left flights use the unflipped art.
            _skeletonAnimation.initialFlipX = Direction != EDirection.Left;
        }

        protected override void Awake()
        {
            // Starts in the waiting state, so the first flight comes after one random wait.
            Stay();
        }

        protected override void Update()
        {
            if (_gamePauseManager.IsPaused() && _gameManager.GetCurrentState() != GameState.Victory &&
                _gameManager.GetCurrentState() != GameState.PreGameplay) return;
            
            base.Update();
            
            switch (_state)
            {
                case EState.Stay:
                    _currentTime -= Time.deltaTime;
                    if (_currentTime < 0)
                    {
                        Fly();
                    }
                    break;
                case EState.Fly:
                    var position = transform.position;
                    // Vector2.MoveTowards works in XY and never passes the target, so z is
                    // restored from the current position; Speed 15 covers 15 units per second.
                    var newPosition = (Vector3) Vector2.MoveTowards(position, _targetPosition, Speed * Time.deltaTime);
                    newPosition.z = position.z;
                    transform.position = newPosition;

                    // Arriving within 0.1 units on XY ends the flight and draws a new wait. The
                    // bird stays at the far border until the next Fly moves it.
                    if (Vector2.Distance(_targetPosition, transform.position) < _epsilon)
                    {
                        Stay();
                    }
                    break;
            }
        }

        private void Fly()
        {
            var right = Setting.GetPointOnRightBorder();
            var left = Setting.GetPointOnLeftBorder();
            switch (Direction)
            {
                case EDirection.Left:
                    // The start point is also written to the transform, so each flight begins with
                    // a jump to a new border point.
                    _startPosition = transform.position = right;
                    _targetPosition = left;
                    break;
                case EDirection.Right:
                    _startPosition = transform.position = left;
                    _targetPosition = right;
                    break;
            }

            _state = EState.Fly;
            // Aligns the transform's right axis with the flight line, reversed for leftward
            // flights, so a tilted path tilts the sprite.
            if (Direction == EDirection.Right)
                transform.right = _targetPosition - _startPosition;
            else
                transform.right = -(_targetPosition - _startPosition);
        }

        private void Stay()
        {
            _currentTime = Setting.GetRandomTime();
            _state = EState.Stay;
        }
    }
}
