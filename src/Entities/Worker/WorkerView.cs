/*
 * Draws a worker as three renderer groups (top-right, bottom-right and bottom) and shows one group
 * per facing direction, flipping the x scale for left-facing directions. Construct copies the
 * injected groups, applies BottomRight and stores the effects. Initialize then starts the optional
 * run effect as a child of the view. SetVisibility hides every group while SetDirection still
 * records the direction, and the stored direction is reapplied when the view is shown again.
 * OnDestroy detaches the run effect from this transform.
 */
using System.Linq;
using Game.Effects.FXPlayer;
using Game.Entities.Worker.Interfaces;
using Game.Managers.AlignManager;
using Game.Systems.AISystem.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.Entities.Worker
{
    public class WorkerView : MapEntity, IWorkerView, IAIViewController, IAlignableEntity, IPositionProvider
    {
        protected Renderer[] _bottomRenderers = default;
        protected Renderer[] _bottomRightRenderers = default;
        protected eDirection _currentDirection = default;
        protected Renderer[] _topRightRenderers = default;
        protected bool       _isInvisible       = false;
        
        private FXPlayer _fxPlayer;
        private GameObject _runEffect;
        private GameObject _teleportEffect;
        
        /// <summary>
        /// Null when no run effect was bound; SetVisibility and OnDestroy both allow for that.
        /// </summary>
        private FXPlayable _runPlayable;

        #region AI View

        public override void Initialize()
        {
            base.Initialize();
            if(_runEffect!= null)
            {
                // Relies on _fxPlayer and _runEffect having been set by Construct. The effect gets
                // this view as its position provider.
                _runPlayable = _fxPlayer.Play(_runEffect, this);
                _runPlayable.transform.SetParent(transform);
            }
        }

        public virtual void SetVisibility(bool flag)
        {
            if(!flag)
            {
                _isInvisible = true;
                ToggleRenderers(_topRightRenderers,    false);
                ToggleRenderers(_bottomRightRenderers, false);
                ToggleRenderers(_bottomRenderers,      false);
            }
            else
            {
                _isInvisible = false;
                SetDirection(_currentDirection); 
            }

            _runPlayable?.gameObject.SetActive(flag);
        }

        public void ShowTeleportationEffect()
        {
            if(_teleportEffect!= null)
            {
                // Vector3 is a value type, so the provider receives the position at this moment
                // rather than the view itself.
                _fxPlayer.Play(_teleportEffect, new VectorPositionProvider(GetPosition()));
            }
        }

        public Vector3 GetPosition()
        {
            return transform.position;
        }

        public virtual void SetDirection(eDirection currentDirection)
        {
            _currentDirection = currentDirection;
            if(!_isInvisible)
            {
                // Left-facing directions reuse the right-facing groups with a negative x scale.
                // For example, BottomLeft shows the bottom-right group and flips x to negative. An
                // enum value outside these five cases changes nothing.
                switch(_currentDirection)
                {
                    case eDirection.BottomLeft:
                        ToggleRenderers(_topRightRenderers,    false);
                        ToggleRenderers(_bottomRenderers,      false);
                        ToggleRenderers(_bottomRightRenderers, true);
                        SetHorizontalScale(-1);
                        break;
                    case eDirection.BottomRight:
                        ToggleRenderers(_bottomRenderers,      false);
                        ToggleRenderers(_topRightRenderers,    false);
                        ToggleRenderers(_bottomRightRenderers, true);
                        SetHorizontalScale(1);
                        break;
                    case eDirection.TopLeft:
                        ToggleRenderers(_bottomRenderers,      false);
                        ToggleRenderers(_topRightRenderers,    true);
                        ToggleRenderers(_bottomRightRenderers, false);
                        SetHorizontalScale(-1);
                        break;
                    case eDirection.TopRight:
                        ToggleRenderers(_bottomRenderers,      false);
                        ToggleRenderers(_topRightRenderers,    true);
                        ToggleRenderers(_bottomRightRenderers, false);
                        SetHorizontalScale(1);
                        break;
                    case eDirection.Bottom:
                        // Bottom has no mirrored variant and always sets a positive x scale.
                        ToggleRenderers(_bottomRenderers,      true);
                        ToggleRenderers(_topRightRenderers,    false);
                        ToggleRenderers(_bottomRightRenderers, false);
                        SetHorizontalScale(1);
                        break;
                }
            }
        }
        
        protected void ToggleRenderers(Renderer[] renderers, bool flag)
        {
            foreach(var renderer in renderers)
            {
                renderer.enabled = flag;
            }
        }

        /// <summary>
        /// Only the sign of i matters. The result takes the same sign, so i = 1 gives a positive x
        /// scale and i = -1 a negative one, keeping the existing magnitude.
        /// </summary>
        protected virtual void SetHorizontalScale(float i)
        {
            var temp = transform.localScale;
            // Mathf.Sign returns 1 for 0, so i = 0 counts as positive. With x = 2, i = -1 gives
            // -2.
            temp.x         = Mathf.Sign(i) * Mathf.Abs(temp.x);
            transform.localScale = temp;
        }
        #endregion

        [Inject]
        protected virtual void Construct([Inject(Id = "TopRightRenderers")]    Renderer[] topRightRenderers,
                                         [Inject(Id = "BottomRenderers")]      Renderer[] bottomRenderers,
                                         [Inject(Id = "BottomRightRenderers")] Renderer[] bottomRightRenderers,
                                         [InjectOptional(Id = "RunEffect")] GameObject runEffect,
                                         [InjectOptional(Id = "TeleportEffect")] GameObject teleportEffect,
                                         FXPlayer fxPlayer)


        {
            // Select(x => x).ToArray() builds new arrays, so changes to the injected arrays do not
            // reach these; the renderers themselves are shared.
            _bottomRenderers      = bottomRenderers.Select(x => x).ToArray();
            _topRightRenderers    = topRightRenderers.Select(x => x).ToArray();
            _bottomRightRenderers = bottomRightRenderers.Select(x => x).ToArray();
            // Runs before the effect fields are set, which SetDirection does not use. With
            // _isInvisible false it applies at once, showing the bottom-right group with a
            // positive x scale.
            SetDirection(eDirection.BottomRight);
            _fxPlayer = fxPlayer;
            _runEffect = runEffect;
            _teleportEffect = teleportEffect;
        }
        
        protected override void OnDestroy()
        {
            if(_runPlayable != null)
            {
                // Detaches the run effect so it is no longer a child of this transform when the
                // view is destroyed.
                _runPlayable.transform?.SetParent(null);
            }

            base.OnDestroy();
        }
    }
}
