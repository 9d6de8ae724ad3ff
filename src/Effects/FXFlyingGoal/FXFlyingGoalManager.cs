/*
 * Animates goal icons with DOTween, from a world position to the screen center and then to the
 * goal's icon in the goal display. Each running sequence is stored against its pooled icon, so the
 * pause signal can pause or resume all of them and IsInProgress can report whether any remain. On
 * completion a sound plays, the icon goes back to the pool, the caller's callback runs and the
 * entry is removed.
 */
namespace Game.Effects.FXFlyingGoal
{
    using System;
    using System.Collections.Generic;
    using Game.Helpers;
    using Game.Managers.AsyncManager;
    using Game.Managers.AudioManager.Handlers;
    using Game.Managers.AudioManager.Signals;
    using Game.Managers.GameManager.Signals;
    using Game.UI.GoalDisplay;
    using UnityEngine;
    using DG.Tweening;
    using Zenject;

    public class FXFlyingGoalManager : IDisposable
    {
        private readonly AsyncManager  _asyncManager;
        private readonly UIGoalDisplay _goalDisplay;
        private readonly FXFlyingGoal.Pool _fxFlyingGoalPool;
        private readonly SignalBus _signalBus;

        /// <summary>
        /// Holds only flights still running. DropGoal adds an entry and OnComplete removes it.
        /// </summary>
        private readonly Dictionary<FXFlyingGoal, Sequence> _dictionaryFXFlyingGoal =
            new Dictionary<FXFlyingGoal, Sequence>();

        public FXFlyingGoalManager(AsyncManager asyncManager, UIGoalDisplay goalDisplay, FXFlyingGoal.Pool fxFlyingGoalPool, SignalBus signalBus)
        {
            this._asyncManager = asyncManager;
            this._fxFlyingGoalPool = fxFlyingGoalPool;
            this._goalDisplay = goalDisplay;
            this._signalBus = signalBus;
            
            this._signalBus?.Subscribe<GamePauseChangedSignal>(this.OnGamePauseChanged);
        }

        public void DropGoal(Vector3 position, string goal, Action callback)
        {
            var flyingGoal = this.SpawnGoal(position, goal);
            var sequence = DOTween.Sequence();

            this._dictionaryFXFlyingGoal.Add(flyingGoal, sequence);

            // The appended steps run back to back: the first path ends at 0.5 s, the move to the
            // center at 0.7 s and the path to the display icon at 1.2 s. The two inserted scale
            // tweens (to 3 by 0.6 s, then to 2 by 1.2 s) run alongside them, so the icon lands at
            // twice its size. Each path bends through half its target vector plus a random offset
            // of up to 2 units, so the curve differs each time.
            sequence
                .AppendCallback(() =>
                {
                    this._signalBus.Fire(new UIAudioPlaySignal()
                    {
                        AudioClip = AudioUIHandler.EUIAudioClip.GoalFlying
                    });
                    
                })
                .Append(flyingGoal.transform.DOPath(new Vector3[]
                {
                    position / 2f + UnityEngine.Random.insideUnitSphere * 2f, Vector3.zero
                }, 0.5f, PathType.CatmullRom))
                .AppendCallback(() =>
                {
                    this._signalBus.Fire(new UIAudioPlaySignal() { AudioClip = AudioUIHandler.EUIAudioClip.GoalInCenter });
                })
                .Append(flyingGoal.transform.DOMove(Vector3.zero, 0.2f))
                .Append(flyingGoal.transform.DOPath(new[]
                        {
                            _goalDisplay.GetGoalIconPosition(goal) / 2f + UnityEngine.Random.insideUnitSphere * 2f,
                            _goalDisplay.GetGoalIconPosition(goal)
                        }, 0.5f, PathType.CatmullRom))
                .Insert(0, flyingGoal.transform.DOScale(Vector3.one * 3f, 0.6f))
                .Insert(0.6f, flyingGoal.transform.DOScale(Vector3.one * 2f, 0.6f))
                .OnComplete(() =>
                {
                    this._signalBus.Fire(new UIAudioPlaySignal()
                        {AudioClip = AudioUIHandler.EUIAudioClip.GoalCompleted});

                    this._fxFlyingGoalPool.Despawn(flyingGoal);
                    // The callback runs after the icon is back in the pool but before its entry is
                    // removed, so IsInProgress still returns true inside the callback.
                    callback();
                    this._dictionaryFXFlyingGoal.Remove(flyingGoal);
                });
        }

        public FXFlyingGoal SpawnGoal(Vector3 position, string goal)
        {
            // The pool receives the display's icon name for the goal rather than the goal itself,
            // and FXFlyingGoal then adds the flying suffix.
            return this._fxFlyingGoalPool.Spawn(position, this._goalDisplay.GetGoalIcon(goal));
        }

        public void OnGamePauseChanged(GamePauseChangedSignal signal)
        {
            // A true Flag means paused, and every running sequence is paused or resumed together.
            if (signal.Flag)
            {
                this._dictionaryFXFlyingGoal.Values.ForEach(x => x.Pause());
            }
            else
            {
                this._dictionaryFXFlyingGoal.Values.ForEach(x => x.Play());
            }
        }

        public void Dispose()
        {
            this._signalBus?.Unsubscribe<GamePauseChangedSignal>(this.OnGamePauseChanged);
        }

        public bool IsInProgress()
        {
            return this._dictionaryFXFlyingGoal.Count > 0;
        }
    }
}
