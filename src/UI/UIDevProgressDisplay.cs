/*
 * Shows level progress text for dev mode. The object is active only while dev mode is on. Each
 * time the game is paused during gameplay, it looks up the level analytics context and writes its
 * spent progress as a percentage. Subscriptions are made on injection and removed on destroy.
 */
using System.Linq;
using Game.Helpers.DevModeManager;
using Game.Helpers.Signals;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.AnalyticsSystem;
using TMPro;
using UnityEngine;
using Zenject;

namespace Game.UI
{
    public class UIDevProgressDisplay : MonoBehaviour
    {
        DevModeManager _devModeManager;
        
        SignalBus _signalBus;

        GameManager _gameManager;

        DiContainer _diContainer;

        [SerializeField]
        TextMeshProUGUI _text;

        [Inject]
        public void Construct(
            ISaveManager saveManager, 
            SignalBus signalBus, 
            DevModeManager devModeManager, 
            GameManager gameManager, 
            DiContainer diContainer)
        {
            this._diContainer = diContainer;
            this._gameManager = gameManager;
            this._devModeManager = devModeManager;
            this._signalBus = signalBus;
            // Subscribing before deactivating keeps the handler live while the object is hidden,
            // so a later dev-mode change can turn it back on.
            this._signalBus?.Subscribe<DevModeChangedSignal>(this.OnDevModeChanged);
            this.gameObject.SetActive(this._devModeManager.DevModeFlag);
            
            this._signalBus?.Subscribe<GamePauseChangedSignal>(OnGamePaused);
        }

        private void OnGamePaused(GamePauseChangedSignal obj)
        {
            // Only a pause during gameplay refreshes the text; unpausing leaves the text as it is.
            if (obj.Flag && this._gameManager.GetCurrentState() == GameState.Gameplay)
            {
                // Searches every loaded SceneContext for the first one whose container can resolve
                // AnalyticsLevelContext. If none is found, the text is cleared.
                var context =
                    FindObjectsOfType<SceneContext>().FirstOrDefault(x =>
                        x.Container.TryResolve<AnalyticsLevelContext>() != null);

                if (context)
                {
                    // For example, a spent progress of 42 shows "Level progress: 42%".
                    this._text.text = $"Level progress: {context.Container.Resolve<AnalyticsLevelContext>()?.GetCurrentSpentProgress()}%";
                }
                else
                {
                    this._text.text = "";
                }
            }
        }

        public void OnDevModeChanged(DevModeChangedSignal signal)
        {
            // Unity throws MissingReferenceException when the GameObject has already been
            // destroyed, and the signal is ignored in that case.
            try
            {
                this.gameObject.SetActive(signal.Flag);
            }
            catch (MissingReferenceException) { }
        }

        public void OnDestroy()
        {
            this._signalBus?.Unsubscribe<DevModeChangedSignal>(this.OnDevModeChanged);
            this._signalBus?.Unsubscribe<GamePauseChangedSignal>(OnGamePaused);
        }
    }
}
