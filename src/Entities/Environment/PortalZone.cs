/*
 * Animates its material around a point and destroys itself afterwards. Initialize zeroes _Width.
 * EffectStart stores the point in _Hole1 as screen fractions and starts a countdown of Timer
 * seconds. Each Tick then raises _Width and _Height from the countdown's progress and destroys the
 * GameObject once the countdown drops below zero.
 */
using Game.Interfaces;
using Game.Managers.CameraManager;
using Game.Managers.GameManager;
using UnityEngine;
using Zenject;

namespace Game.Entities.Environment
{
    class PortalZone : MapEntity, IEnvironmentEffect
    {
        public float Timer;
        
        private Managers.GameManager.GameManager _gameManager;
        private Managers.GameManager.GamePauseManager _gamePauseManager;
        private SpriteRenderer _spriteRenderer;
        private MainCamera _mainCamera;
        private Material _material;

        private bool _isStart;
        private float _timeout;
        
        [Inject]
        public void Construct(GamePauseManager gamePauseManager,
            Managers.GameManager.GameManager gameManager,
            SpriteRenderer spriteRenderer,
            MainCamera mainCamera)
        {
            _gamePauseManager = gamePauseManager;
            _gameManager = gameManager;
            _mainCamera = mainCamera;
            _spriteRenderer = spriteRenderer;
        }

        public override void Initialize()
        {
            base.Initialize();
            _spriteRenderer = GetComponent<SpriteRenderer>();
            _material = _spriteRenderer.material;
            _material.SetFloat("_Width", 0);
        }

        protected override void Tick()
        {
            base.Tick();
            
            // Pausing halts the growth except in the Victory state, but base.Tick still runs
            // first.
            if (_gamePauseManager.IsPaused() && _gameManager.GetCurrentState() != GameState.Victory) return;
            
            if (_isStart)
            {
                _timeout -= Time.deltaTime;
                // Timer must be above zero. With Timer 2, after 1 second value is 0.6 and height
                // 0.75; at the end they reach 1.2 and 1.5.
                var value = (1 - _timeout / Timer) * 1.2f;
                _material.SetFloat("_Width", value);
                _material.SetFloat("_Height", value * 1.25f);
                if (_timeout < 0)
                {
                    Destroy(gameObject);
                }
            }
        }

        public void EffectStart(Vector3 position)
        {
            _timeout = Timer;
            var sp = _mainCamera.GetView().WorldToScreenPoint(position);
            // Screen pixels divided by screen size give 0 to 1 coordinates, so the screen centre
            // becomes (0.5, 0.5).
            _material.SetVector("_Hole1", new Vector4((sp.x / Screen.width), (sp.y / Screen.height), 0, 0));
            _isStart = true;
        }
    }
}
