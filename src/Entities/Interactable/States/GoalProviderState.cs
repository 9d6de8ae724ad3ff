/*
 * Goal-reward state. When entered, it waits for a pause interval, then runs the base entry,
 * reports the injected goal target's tag on the signal bus and starts every collected environment
 * effect at this object's position. At construction it reads a resource count from the previous
 * state's first Give entry and gathers the environment effects from the configured objects.
 * DropGoal launches flying-goal effects one after another with a fixed gap.
 */
using DG.Tweening;
using Game.Effects.FXFlyingGoal;
using Game.Entities.Environment;
using Game.Entities.Interactable.Interfaces;
using Game.Helpers;
using Game.Managers.GoalManager;
using Game.Managers.GoalManager.Interfaces;
using Game.Managers.GoalManager.Signals;
using UnityEngine;
using Zenject;
using System.Linq;

namespace Game.Entities.Interactable.States
{
    public class GoalProviderState : BaseState
    {
        public GameObject[] Environments;
        
        private int _count;

        [Inject] private FXFlyingGoalManager _fxFlyingGoalManager;
        [Inject] private GoalManager _goalManager;
        [Inject] private IGoalTarget _goalTarget;

        private IEnvironmentEffect[] _environmentEffects;

        [Inject]
        public void Construct(StateController parentStateController)
        {
            IBalanceSettingsProvider state = parentStateController.GetPreviousState(this) as IBalanceSettingsProvider;

            // Falls back to 0 when the previous state provides no balance settings or its Give
            // list is empty.
            _count = state?.GetBalanceSettings().Give.FirstOrDefault()?.ResourceCount ?? 0;

            // Null entries and objects without an IEnvironmentEffect component are dropped.
            _environmentEffects = Environments
                .Where(x => x != null)
                .Where(x => x.GetComponent<IEnvironmentEffect>() != null)
                .Select(x => x.GetComponent<IEnvironmentEffect>())
                .ToArray();
        }

        public override void Enter()
        {
            // The trailing true argument makes the delay ignore Unity's time scale, so a paused or
            // slowed game still runs the entry.
            DOVirtual.DelayedCall(GetPauseEffect(), () => {
                base.Enter();

                string goalTag = _goalTarget.GetGoalTag();

                // An empty tag means no goal signal is fired, but the environment effects still
                // start.
                if (goalTag != "")
                {
                    _signalBus.Fire(new GoalEventSignal { GoalTarget = _goalTarget, String = goalTag });
                }
                
                _environmentEffects?.ForEach(x => x.EffectStart(transform.position));
            }, true);
        }

        private void DropGoal(string goalTag, int count)
        {
            Sequence seq = DOTween.Sequence();

            // For count 3 the sequence is drop, 0.25 s, drop, 0.25 s, drop, 0.25 s, so the third
            // effect starts at 0.5 s.
            for (int i = 0; i < count; i++)
            {
                seq.AppendCallback(() =>
                    _fxFlyingGoalManager.DropGoal(
                        transform.position,
                        goalTag,
                        () => { }));

                seq.AppendInterval(0.25f);
            }
        }
    }
}
