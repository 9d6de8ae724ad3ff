/*
 * Represents a collectible puzzle item on a level. On injection it reads the active profile and
 * current level, and hides itself with its collider off if that level's piece is already
 * collected. A press, through either the pointer handler or the input signal, fades the sprite and
 * records the collection in the puzzle manager. It then plays the finish effect if one is set and
 * disables the collider.
 */
using System;
using DG.Tweening;
using Game.Effects.FXPlayer;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Settings;
using Game.Managers.InputManager;
using Game.Managers.PuzzleManager;
using Game.Managers.SaveManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.SceneManager;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace Game.Entities.Puzzle
{
    /**
     * Сущность предмета-головоломки
     */
    public class PuzzlePartEntity : MonoBehaviour, IFXSettingsProvider, IPointerDownHandler
    {
        [Inject]
        protected FXPlayer FxPlayer;

        public FXSettings FxSettings;
        private int _currentLevel;
        /// <summary>
        /// Cached collection state. The signal handler refreshes it from the puzzle manager after
        /// collecting; the pointer handler does not.
        /// </summary>
        private bool _isPuzzleCollected;

        private string _profileName;
        private PuzzleManager _puzzleManager;
        private SpriteRenderer _renderer;
        private ISaveManager _saveManager;
        private SceneManager _sceneManager;
        private SignalBus _signalBus;

        public Vector3 GetFXPosition()
        {
            return transform.position;
        }

        public float GetPauseEffect()
        {
            throw new NotImplementedException();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Collects without checking the cached flag, unlike OnInputDown.
            CollectPuzzle();
        }

        [Inject]
        private void Construct(SceneManager sceneManager,
            ISaveManager saveManager, SignalBus signalBus, PuzzleManager puzzleManager)
        {
            _saveManager = saveManager;
            _sceneManager = sceneManager;
            _puzzleManager = puzzleManager;
            _signalBus = signalBus;
            // The subscription is made before Init, so the handler is live even for an item that
            // is already collected; the cached flag then blocks it.
            _signalBus?.Subscribe<InputPreDownSignal>(OnInputDown);
            Init();
        }

        private void Init()
        {
            _profileName = _saveManager.GetActiveStorageReference().DisplayName;
            _currentLevel = _saveManager.GetActiveStorage().GetCurrentLevel();
            _isPuzzleCollected = IsPuzzleCollected();
            _renderer = GetComponent<SpriteRenderer>();
            if (IsPuzzleCollected())
            {
                _renderer.enabled = false;
                GetComponent<BoxCollider2D>().enabled = false;
            }
        }

        public bool IsCollected()
        {
            return _isPuzzleCollected;
        }

        public void OnInputDown(InputPreDownSignal signal)
        {
            if (signal.GameObject == gameObject && !_isPuzzleCollected)
            {
                CollectPuzzle();
                _isPuzzleCollected = IsPuzzleCollected();
            }
        }

        public void CollectPuzzle()
        {
            // Fades alpha to 0 over one second as a tween, while the rest of the method runs at
            // once.
            _renderer.DOFade(0, 1);
            _puzzleManager.CollectPuzzleOnLevel(_currentLevel, _profileName);
            if (FxSettings.OnFinished != null)
            {
                // Plays the optional finish effect at a fixed copy of the item's current position.
                FxPlayer.Play(FxSettings.OnFinished, new VectorPositionProvider(transform.position),
                    -1);
            }

            GetComponent<Collider2D>().enabled = false;
        }


        public bool IsPuzzleCollected()
        {
            return _puzzleManager.CheckPuzzleCollectedOnLevel(_profileName, _currentLevel);
        }

        public void Dispose()
        {
            // Removes the input subscription added in Construct.
            _signalBus?.Unsubscribe<InputPreDownSignal>(OnInputDown);
        }
    }
}
