/*
 * Sets up a decorative sprite and feeds a sine-driven _Skew value to its material. Awake
 * randomizes tint, scale and horizontal flip, then passes the pivot height and the sprite's
 * rectangle within its texture to the material. Update keeps _Skew moving unless the game is
 * paused outside the Victory and PreGameplay states.
 */
using Game.Managers.GameManager;
using UnityEngine;
using Zenject;

namespace Game.Entities.Environment
{
    public class Plant : MapEntity
    {
        public float ScaleAmount = 1;
        public float RndScaleAmount = 0;
        public float RndColorAmount = 0;
        public bool IsRndFlip;
        public float SkewAmount = 2;

        private Vector3 _targetPosition;
        private Vector3 _startPosition;
        private float _currentTime;
        private bool _isNull;

        private Managers.GameManager.GameManager _gameManager;
        private Managers.GameManager.GamePauseManager _gamePauseManager;

        private SpriteRenderer _spriteRenderer;
        private Material _material;

        [Inject]
        public void Construct(GamePauseManager gamePauseManager, Managers.GameManager.GameManager gameManager, SpriteRenderer spriteRenderer)
        {
            _gamePauseManager = gamePauseManager;
            _gameManager = gameManager;
            _spriteRenderer = spriteRenderer;
        }

        protected override void Awake()
        {
            base.Awake();
            _spriteRenderer = GetComponent<SpriteRenderer>();

            if (_spriteRenderer.sprite == null)
            {
                // A renderer without a sprite makes the plant inert, so Update never touches the
                // unset material.
                _isNull = true;
                return;
            }

            if (RndColorAmount > 0)
            {
                // Each channel is drawn separately between 1 - RndColorAmount and 1 (0.2 gives 0.8
                // to 1), so tints only darken; alpha stays 1.
                _spriteRenderer.color = new Color(
                    Random.Range(1 - RndColorAmount, 1), 
                    Random.Range(1 - RndColorAmount, 1), 
                    Random.Range(1 - RndColorAmount, 1));
            }
            
            if (RndScaleAmount > 0)
            {
                // Scale is uniform around ScaleAmount: ScaleAmount 1 and RndScaleAmount 0.4 give
                // 0.8 to 1.2. Flipping negates only x, about half the time.
                var localScale = Vector3.one * Random.Range(ScaleAmount - RndScaleAmount / 2, ScaleAmount + RndScaleAmount / 2);
                if (IsRndFlip && Random.Range(0f, 1f) < 0.5f)
                {
                    localScale.x *= -1;
                }

                transform.localScale = localScale;
            }
                
            _material = _spriteRenderer.material;
            // Pivot is in pixels, so this is its height as a texture fraction: pivot y 32 on a
            // 128-pixel texture gives 0.25.
            _material.SetFloat("_SkewHeight", _spriteRenderer.sprite.pivot.y / _spriteRenderer.sprite.texture.height);
            var rect = _spriteRenderer.sprite.textureRect;
            var w = _spriteRenderer.sprite.texture.width;
            var h = _spriteRenderer.sprite.texture.height;
            _spriteRenderer.material.SetVector("_SpriteBounds", new Vector4(rect.xMin / w, rect.yMin / h, rect.width / w, rect.height / h));
            // Swings between -SkewAmount and SkewAmount every 6.28 seconds or so, using real time
            // so it ignores timeScale.
            _material.SetFloat("_Skew", Mathf.Sin(Time.realtimeSinceStartup) * SkewAmount);
        }
        
        protected override void Update()
        {
            if (_isNull)
                return;
            if (_gamePauseManager.IsPaused() && _gameManager.GetCurrentState() != GameState.Victory &&
                _gameManager.GetCurrentState() != GameState.PreGameplay) return;
            base.Update();
            _material.SetFloat("_Skew", Mathf.Sin(Time.realtimeSinceStartup) * SkewAmount);
        }
    }
}
