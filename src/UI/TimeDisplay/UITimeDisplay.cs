/*
 * Drives the level's time bar: each frame it reads progress and rest time from TimeManager and
 * updates the fill, the timer text and the arrow. On creation it registers itself through
 * TimeBarRegisterSignal. TimeManagerInitializedSignal then places the gold and silver stars along
 * the bar. LevelSettingsInitializedSignal hides the whole display in Relax difficulty or for very
 * long levels. It also hands out predicted arrow positions for resources that restore time,
 * spacing repeated requests by an accumulated offset.
 */
using Game.Entities.Enums;
using Game.Managers.GameManager;
using Game.Managers.LevelSettingsManager;
using Game.Managers.LevelSettingsManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.TimeManager;
using Game.Managers.TimeManager.Signals;
using Game.UI.TimeDisplay.Star;
using Game.UI.Windows.TutorialWindow.Signals;
using UnityEngine;
using Zenject;

namespace Game.UI.TimeDisplay
{
    public class UITimeDisplay : MonoBehaviour
    {
        private UITimeGoldStarIcon _goldStar;
        private UITimeSilverStarIcon _silverStar;
        private UITimeBronzeStarIcon _bronzeStar;

        private TimeManager _timeManager;
        private SignalBus _signalBus;

        private UITimeProgressBar _timeProgressBar;
        private UIArrow _arrow;
        private UITimer _uiTimer;
        private LevelSettingsManager _levelSettingsManager;
        private ISaveManager _saveManager;

        /// <summary>
        /// Running offset along x, in world units, that is added to the arrow position for each
        /// prediction request. InitVariables resets it to zero.
        /// </summary>
        private float _deltaTime;
        private float _xDelta;
        private float _xPosition;
        private Vector3 _pos;

        [Inject]
        public void Construct(TimeManager timeManager,
            UITimeProgressBar timeProgressBar,
            UIArrow arrow,
            UITimeGoldStarIcon goldStar,
            UITimeSilverStarIcon silverStar,
            UITimeBronzeStarIcon bronzeStar,
            SignalBus signalBus,
            LevelSettingsManager levelSettingsManager,
            UITimer uiTimer,
            ISaveManager saveManager)
        {
            this._signalBus = signalBus;
            this._goldStar = goldStar;
            this._silverStar = silverStar;
            this._bronzeStar = bronzeStar;
            this._timeManager = timeManager;
            this._timeProgressBar = timeProgressBar;
            this._arrow = arrow;
            this._uiTimer = uiTimer;
            this._levelSettingsManager = levelSettingsManager;
            this._saveManager = saveManager;
            this._signalBus?.Subscribe<TimeManagerInitializedSignal>(this.OnTimeManagerInitialized);
            this._signalBus?.Subscribe<LevelSettingsInitializedSignal>(this.OnLevelSettingsInitialized);
            this._signalBus?.Fire(new TimeBarRegisterSignal() {UITimeDisplay = this});
        }

        private void OnTimeManagerInitialized()
        {
            // InitVariables runs first, so the timer text and the prediction offset are ready
            // before the stars are placed.
            this.InitVariables();
            this.Align();
        }

        private void OnLevelSettingsInitialized()
        {
            if (this._saveManager.GetActiveStorage().GetGameDifficulty().Equals(EGameDifficulty.Relax))
            {
                this.gameObject.SetActive(false);
            }

            // A FullTime above 5000 is treated like having no limit: the timer text is disabled as
            // well as the whole display.
            if (this._levelSettingsManager.GetLevelSettings().FullTime > 5000)
            {
                this._uiTimer.Disable();
                this.gameObject.SetActive(false);
            }
        }

        private void Align()
        {
            // A star's x is (1 - relative position) times the bar width. With a width of 400 and a
            // gold relative position of 0.25, the gold star lands at 300.
            this._goldStar.GetComponent<RectTransform>().anchoredPosition = new Vector2(
                (1 - this._timeManager.GetGoldRelativePosition()) * this._timeProgressBar.GetRectTransform().rect.width,
                0);
            this._silverStar.GetComponent<RectTransform>().anchoredPosition = new Vector2(
                (1 - this._timeManager.GetSilverRelativePosition()) * this._timeProgressBar.GetRectTransform().rect.width,
                0);

            this._goldStar.gameObject.SetActive(true);
            this._silverStar.gameObject.SetActive(true);
            this._bronzeStar.gameObject.SetActive(false);
            // Silver starts lit and plays its pop, while bronze starts hidden.
            this._silverStar.Enable();
        }

        private void InitVariables()
        {
            this._deltaTime = 0f;
            this._xPosition = this._goldStar.transform.position.x / 2f;
            this._xDelta = this._timeProgressBar.GetRectTransform().rect.width;
            this._pos = this._goldStar.transform.position;

            this._uiTimer.InitTime(this._timeManager.GetRestTime());
        }

        public void Update()
        {
            float progress = this._timeManager.GetProgress();
            this._timeProgressBar.SetProgress(1 - progress);
            this._uiTimer.SetTime(this._timeManager.GetRestTime());
            // The arrow's x runs from +width/2 at zero progress to -width/2 at full progress. With
            // a width of 400 and a progress of 0.25, it is 300 - 200 = 100.
            this._arrow.SetPosition((1 - progress) * this._timeProgressBar.GetRectTransform().rect.width - this._timeProgressBar.GetRectTransform().rect.width / 2);
        }

        public void GoldStarHide()
        {
            this._goldStar.Hide();
        }

        public Vector3 GetGoldStarPosition()
        {
            return this._goldStar.transform.position;
        }

        public Vector3 GetTimeDisplayPosition()
        {
            return this.transform.position;
        }

        public Vector3 GetProgressBarPosition()
        {
            return this._arrow.transform.position;
        }

        public Vector3 GetPredictionProgressBarPosition(EResourceType resourceType)
        {
            // Each call returns the arrow position shifted right by the offset gathered so far,
            // then adds this resource's restore time to that offset. With a restore time of 0.3,
            // three calls give shifts of 0, 0.3 and 0.6.
            float timeRestoreCoefficient = this._timeManager.GetPredictionRestoreTime(resourceType);
            Vector3 result = this._arrow.transform.position + this._deltaTime * Vector3.right;
            this._deltaTime += timeRestoreCoefficient;
            return result;
        }

        public void IncreasePredictionProgressBarPosition(EResourceType resourceType)
        {
            // Takes back one resource's share of the offset. After the three calls above, the next
            // prediction of that type lands at 0.6 again.
            this._deltaTime -= this._timeManager.GetPredictionRestoreTime(resourceType);
        }

        private void OnDestroy()
        {
            this._signalBus?.Unsubscribe<TimeManagerInitializedSignal>(this.OnTimeManagerInitialized);
        }
    }
}
