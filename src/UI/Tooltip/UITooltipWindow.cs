/*
 * Shows one shared tooltip panel in response to ShowTooltipSignal and hides it on
 * HideTooltipSignal, with short fades. Construct hides the panel and listens for game state
 * changes. On PreGameplay, Initialize subscribes to the show, hide and localization signals. Each
 * show stores the lowercased id and fills the text from a localization key built from it. It then
 * anchors the panel and places it, either at a world point converted to screen space or directly
 * at a global-canvas position.
 */
using DG.Tweening;
using Game.Managers.CameraManager;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Systems.LocalizationSystem;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Tooltip
{
    public class UITooltipWindow : UITooltipProvider, IInitializable
    {
        [SerializeField] private Text _infoText;
        [SerializeField] private GameObject _tooltipObject;
      
        private Vector3 _offset;
        private readonly string _localKitPreffix = "ui.window.tooltip.";
        private GameState _currentGameState;
        
        private CameraManager _cameraManager;
        private LocalizationSystem _localizationSystem;
        /// <summary>
        /// This field is separate from the base class's injected field. The base HideTooltip fires
        /// through that one, while this one holds the subscriptions.
        /// </summary>
        private SignalBus _signalBus;
        private CanvasGroup _tooltipCanvasGroup;
        private Vector3 _tooltipPos;
        private string _tooltipPrefix;
        private RectTransform _tooltipRect;
        private bool _isInitialized;
        
        public void Initialize()
        {
            // The flag stops subscriptions from being added twice when this runs more than once,
            // for example on a repeated PreGameplay state.
            if (!this._isInitialized)
            {
                this._signalBus.Subscribe<LocalizationChangedSignal>(Localize);
                this._signalBus.Subscribe<ShowTooltipSignal>(this.ChangePosition);
                this._signalBus.Subscribe<HideTooltipSignal>(this.Hide);
                this._tooltipRect = this._tooltipObject.GetComponent<RectTransform>();
                this._tooltipCanvasGroup = this._tooltipObject.GetComponent<CanvasGroup>();
                this._isInitialized = true;
            }
        }

        private void Localize()
        {
            // The key is the fixed prefix plus the stored id, so an id of "Wood" reads
            // "ui.window.tooltip.wood". A language change reads the same key again.
            this._infoText.text = this._localizationSystem._(this._localKitPreffix + this._tooltipPrefix);
        }

        [Inject]
        public void Construct(LocalizationSystem localizationSystem, SignalBus signalBus, CameraManager cameraManager)
        {
            this._localizationSystem = localizationSystem;
            this._signalBus = signalBus;
            this._cameraManager = cameraManager;

            // The panel stays hidden until the first show.
            this._tooltipObject.SetActive(false);
            this._signalBus.Subscribe<GameStateChangedSignal>(this.OnGameStateChanged);
        }

        private void OnGameStateChanged(GameStateChangedSignal signal)
        {
            if (signal.NewGameState == GameState.PreGameplay)
            {
                this.Initialize();
            }
            
            this._currentGameState = signal.NewGameState;
        }

        private void ChangePosition(ShowTooltipSignal signal)
        {
            // Tooltips at world positions are shown only during Gameplay. Global-canvas tooltips
            // are shown in any state.
            if (!signal.IsGlobalCanvas && this._currentGameState != GameState.Gameplay)
            {
                return;
            }
            this._tooltipPrefix = signal.SignalTooltipId.ToLower();
            this.Localize();
            
            Vector3 pivotPoint = new Vector3(signal.SignalTooltipPosition.x, signal.SignalTooltipPosition.y, 0);

            if (!signal.IsGlobalCanvas)
            {
                // A point at exactly (0, 0) puts the panel's centre on it, with no offset.
                if (pivotPoint.y == 0 && pivotPoint.x == 0)
                {
                    this._tooltipRect.anchorMax = new Vector2(0.5f, 0.5f);
                    this._tooltipRect.anchorMin = new Vector2(0.5f, 0.5f);
                    this._tooltipRect.pivot = new Vector2(0.5f, 0.5f);
                }
                else if (pivotPoint.x >= 0 && pivotPoint.y >= 0 || pivotPoint.x >= 0 && pivotPoint.y <= 0)
                {
                    this._tooltipRect.anchorMax = new Vector2(1f, 1f);
                    this._tooltipRect.anchorMin = new Vector2(1f, 1f);
                    this._tooltipRect.pivot = new Vector2(1f, 1f);

                    this._offset = new Vector3(-1.8f, 0.8f, 0);
                    pivotPoint += this._offset;
                }
                else if (pivotPoint.x < 0 && pivotPoint.y > 4.5)
                {
                    this._tooltipRect.anchorMax = new Vector2(0, 1f);
                    this._tooltipRect.anchorMin = new Vector2(0, 1f);
                    this._tooltipRect.pivot = new Vector2(0, 1f);

                    this._offset = new Vector3(2.5f, 0.85f, 0);
                    pivotPoint += this._offset;
                }
                else if (pivotPoint.x < 0 && pivotPoint.y <= 4.5)
                {
                    this._tooltipRect.anchorMax = new Vector2(0, 1f);
                    this._tooltipRect.anchorMin = new Vector2(0, 1f);
                    this._tooltipRect.pivot = new Vector2(0, 1f);

                    this._offset = new Vector3(1.2f, -0.4f, 0);
                    pivotPoint += this._offset;
                }
                
                // The adjusted world point is projected with the main camera. Its z is zeroed
                // because the result is used as a screen position.
                pivotPoint = this._cameraManager.GetMainCamera().GetView().WorldToScreenPoint(pivotPoint);
                pivotPoint.z = 0;
            }
            else
            {
                // Global-canvas positions are used as given. The panel's bottom centre sits on the
                // point, so the panel appears above it.
                this._tooltipRect.anchorMax = new Vector2(0.5f, 0.5f);
                this._tooltipRect.anchorMin = new Vector2(0.5f, 0.5f);
                this._tooltipRect.pivot = new Vector2(0.5f, 0f);
            }

            this._tooltipObject.transform.position = pivotPoint;
            this.Show();
        }

        public void Show()
        {
            this._tooltipRect.gameObject.SetActive(true);
            // Killing pending tweens first stops an unfinished Hide from deactivating the panel
            // after this show. The near-instant fade to 0 makes the fade-in start from
            // transparent.
            this._tooltipCanvasGroup.DOKill();
            this._tooltipCanvasGroup.DOFade(0f, 0.001f);
            this._tooltipCanvasGroup.DOFade(1f, 0.2f);
        }

        public void Hide()
        {
            this._tooltipCanvasGroup.DOKill();
            this._tooltipCanvasGroup.DOFade(1f, 0.001f);
            this._tooltipCanvasGroup.DOFade(0f, 0.15f)
                .OnComplete(() =>
                {
                    // Deactivation waits until the fade-out has finished.
                    this._tooltipObject.SetActive(false);
                });
        }

        private void OnDestroy()
        {
            // TryUnsubscribe is used because these signals are subscribed only once Initialize has
            // run, and that may not have happened.
            this._signalBus.TryUnsubscribe<LocalizationChangedSignal>(Localize);
            this._signalBus.TryUnsubscribe<ShowTooltipSignal>(this.ChangePosition);
            this._signalBus.TryUnsubscribe<HideTooltipSignal>(this.Hide);
        }
    }
}
