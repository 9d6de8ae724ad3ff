/*
 * Shows a booster tutorial popup pointing at a given booster slot and hides it when the player
 * continues or uses that slot. Show records the start time and reports a screen visit; Hide
 * reports the rounded seconds spent and restores the arrow and background. Placement waits one
 * frame inside a coroutine run by AsyncManager before moving the background and starting an
 * endlessly looping arrow tween. Construct must run first, since it captures the background's
 * resting position and leaves the popup hidden.
 */
using Game.Managers.AsyncManager;
using Game.Systems.AnalyticsSystem;
using Game.Systems.LocalizationSystem;
using System.Collections;
using DG.Tweening;
using Game.UI.BoosterSlot;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.BriefingWindow.Components
{
    public class BoosterTutorial : MonoBehaviour
    {
        private LocalizationSystem _localizationSystem;
        private SignalBus _signalBus;
        
        [SerializeField]
        private Button _continueButton;
        [SerializeField] 
        private TextMeshProUGUI _continueText;
        [SerializeField] 
        private Text _tutorialText;
        [SerializeField] 
        private RectTransform _background;
        [SerializeField] 
        private GameObject _arrow;

        private Vector3 _initPos;

        private AsyncManager _asyncManager;
        private IGameAnalyticsGroup _gameAnalytics;

        /// <summary>
        /// Realtime timestamp from the latest Show; zero until Show has run, which keeps Hide from
        /// reporting time before any Show.
        /// </summary>
        private float _spentTime;
        
        [Inject]
        public void Construct(
            LocalizationSystem localizationSystem, 
            SignalBus signalBus,
            AsyncManager asyncManager,
            IGameAnalyticsGroup gameAnalytics)
        {
            _gameAnalytics = gameAnalytics;
            _asyncManager = asyncManager;
            _localizationSystem = localizationSystem;
            _signalBus = signalBus;
            
            _continueButton.onClick.AddListener(Hide);
            
            _signalBus?.Subscribe<LocalizationChangedSignal>(Localize);
            
            Localize();
            
            _initPos = _background.position;
            // Hide here leaves the popup inactive after injection; because _spentTime is still
            // zero, no analytics event is sent.
            Hide();
        }

        private void OnDestroy()
        {
            _continueButton.onClick.RemoveListener(Hide);
            _signalBus?.Unsubscribe<LocalizationChangedSignal>(Localize);
        }


        public void Show(Game.UI.BoosterSlot.UIBoosterSlot uiBoosterSlot)
        {
            _spentTime = Time.realtimeSinceStartup;
            _gameAnalytics.ScreenVisit(EScreenType.MenuTutorial);
            _asyncManager.StartCoroutine(_Show(uiBoosterSlot));
        }
        
        private IEnumerator _Show(Game.UI.BoosterSlot.UIBoosterSlot uiBoosterSlot)
        {
            yield return null;
            
            _tutorialText.text = _localizationSystem._("tutorial.boosters");
            
            // Saved so Hide can put the background back. Hide before any Show restores the position
            // read in Construct.
            _initPos = _background.position;
            
            // Only x follows the booster slot; the background keeps its own height.
            _background.position = new Vector2(uiBoosterSlot.GetRectTransform().position.x, _background.position.y);
            // Turns the arrow so its up axis points away from the slot. Moving along minus up in
            // the tween below then moves it toward the slot.
            _arrow.transform.rotation = Quaternion.FromToRotation(Vector3.up, _arrow.transform.position - uiBoosterSlot.GetRectTransform().position);

            // Moves 5 units toward the slot in 0.667 s, then back to the position captured now in
            // 1 s, looping forever. SetTarget lets Hide find and kill it through the arrow's
            // transform.
            DOTween.Sequence()
                .Append(_arrow.transform.DOMove(_arrow.transform.position - _arrow.transform.up * 5f, 0.667f))
                .Append(_arrow.transform.DOMove(_arrow.transform.position, 1f))
                .SetLoops(-1)
                .SetTarget(_arrow.transform);

            // Using the slot also closes the tutorial, and the callback clears itself so it runs
            // only once.
            uiBoosterSlot.SetCallback(() =>
            {
                Hide();
                uiBoosterSlot.SetCallback(null);
            });

            gameObject.SetActive(true);
        }

        public void Hide()
        {
            if (gameObject.activeSelf)
            {
                // Reports rounded seconds: shown at 12.4 and hidden at 15.0 gives 2.6, sent as 3.
                if (_spentTime > 0)
                {
                    _gameAnalytics.ScreenSpentTime(EScreenType.MenuTutorial, Mathf.RoundToInt(Time.realtimeSinceStartup - _spentTime));
                }
            }
            gameObject.SetActive(false);
            _arrow.transform.rotation = Quaternion.identity;
            // Rewinding the tweens before the kill snaps the arrow back to its start position.
            _arrow.transform.DORewind();
            _arrow.transform.DOKill(true);
            _background.position = _initPos;
        }

        private void Localize()
        {
            _continueText.text = _localizationSystem._("ui.window.briefing.tutorial.continue");
        }
    }
}
