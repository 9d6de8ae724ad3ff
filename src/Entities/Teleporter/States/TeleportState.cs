/*
 * Teleporter state that toggles between open and closed. Enter opens it: it plays the processed
 * effect and interaction sound and shows only the first renderer object. Exit closes it: it stops
 * that effect, plays the finish sound and shows every renderer object except the first. The open
 * flag starts true, so Enter does nothing until an Exit has run. The class also provides path, FX
 * and bounds data to other systems.
 */
using System.Linq;
using Game.Effects.FXPlayer;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Settings;
using Game.Managers.AudioManager;
using UnityEngine;
using Zenject;

namespace Game.Entities.Teleporter.States
{
    public class TeleportState : MonoBehaviour, IState, IPathSettingsProvider, IBounds, IFXSettingsProvider
    {
        private FXPlayer _fxPlayer;
        /// <summary>
        /// Guards both Enter and Exit, so repeated calls in the same direction have no effect.
        /// </summary>
        private bool _isOpen = true;
        [SerializeField] public PathSettings PathSettings = null;
        private Renderer _renderer;
        [SerializeField] public FXSettings FXSettings;
        [SerializeField] public AudioSettings AudioSettings;
        private AudioManager _audioManager;
        private TeleporterPart _teleporterPart;

        private Transform[] _states;
        private FXPlayable _fxPlayable;

        public PathSettings GetPathSettings()
        {
            return PathSettings;
        }

        public virtual void Enter()
        {
            if (_isOpen)
                return;
            if (FXSettings.OnProcessed != null)
                _fxPlayable = _fxPlayer.Play(FXSettings.OnProcessed,
                    new VectorPositionProvider(GetFXPosition() + Vector3.back * 2f));
            for (var i = 0; i < _states.Length; i++)
                _states[i].gameObject.SetActive(i == 0);
            _audioManager.Play(AudioSettings.Interaction, AudioManager.EPlayMode.Single);
            _isOpen = true;
        }

        public virtual void Tick()
        {
        }

        public Vector3 GetPosition()
        {
            return transform.position;
        }

        public void Init()
        {
        }

        public virtual void Exit()
        {
            if (!_isOpen)
                return;
            // Only an effect started by Enter is stopped.
            if (_fxPlayable != null)
                _fxPlayable.Stop();
            for (var i = 0; i < _states.Length; i++)
                _states[i].gameObject.SetActive(i != 0);
            _audioManager.Play(AudioSettings.Finish, AudioManager.EPlayMode.Single);
            _isOpen = false;
        }

        public GameObject GetGameObject()
        {
            return gameObject;
        }

        public Bounds GetBounds()
        {
            return _renderer.bounds;
        }

        public TeleporterPart GetTeleportPart()
        {
            return _teleporterPart;
        }

        public void SetTeleportPart(TeleporterPart part)
        {
            _teleporterPart = part;
        }

        [Inject]
        private void Construct(FXPlayer fxPlayer, AudioManager audioManager)
        {
            _audioManager = audioManager;
            _fxPlayer = fxPlayer;
            // The first Renderer found, even on an inactive child, supplies the bounds for
            // GetBounds.
            _renderer = GetComponentInChildren<Renderer>(true);
            // Collects every transform with a Renderer in hierarchy order, inactive ones and the
            // root included; index 0 is the object Enter shows and Exit hides.
            _states = GetComponentsInChildren<Transform>(true)
                .Where(x => x.GetComponent<Renderer>()).ToArray();
            gameObject.SetActive(true);
        }

        public Vector3 GetFXPosition()
        {
            return GetPosition() + FXSettings.Position;
        }

        public float GetPauseEffect()
        {
            return FXSettings.PauseEffect;
        }
    }
}
