/*
 * PlayMaker state action that turns tutorial restrictions on or off in a single update and then
 * finishes. With Toggle set, it disables task prediction, and it also disables cancelling, the
 * multifunctional hammer slot and pause unless the matching Allow flag is set. With Toggle clear,
 * all of these are enabled again, the hammer only once its unlock level is reached. SetOption
 * needs the task control at index 5, the signal bus at 3, the bonus manager at 6 and a DI
 * container at 7.
 */
using Game.FSMCustom.Interfaces;
using Game.Managers.BonusManager;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.LevelSettingsManager;
using Game.Managers.TaskManager;
using Game.UI.BonusDisplay;
using Game.UI.PauseButton;
using HutongGames.PlayMaker;
using Zenject;

namespace Game.FSMCustom
{
        public class TutorialModeToggle : FsmStateAction, ITutorialProvider
        {
                public FsmBool AllowBonuses;
                public FsmBool AllowCancel;
                public FsmBool Toggle;
                public FsmBool AllowPause = true;
                private BonusManager _bonusManager;

                private LevelSettingsManager _levelSettingsManager;

                private SignalBus _signalBus;
                private ITaskCancelControl _taskCancelControl;
                private ITaskPredictionProvider _taskPredictionProvider;
                public void SetOption(params object[] args)
                {
                        // The same argument at index 5 is cast to both interfaces, so that object
                        // must implement ITaskPredictionProvider and ITaskCancelControl.
                        _taskPredictionProvider = (ITaskPredictionProvider) args[5];
                        _taskCancelControl = (ITaskCancelControl) args[5];
                        _levelSettingsManager = ((DiContainer) args[7]).Resolve<LevelSettingsManager>();
                        _bonusManager = (BonusManager) args[6];
                        _signalBus = (SignalBus) args[3];
                }

                public override void OnUpdate()
                {
                        if (!Toggle.Value)
                        {
                                _taskPredictionProvider.EnablePrediction();
                        }
                        else
                        {
                                _taskPredictionProvider.DisablePrediction();
                        }

                        // Cancelling stays on outside tutorial mode or when AllowCancel is set;
                        // Toggle true with AllowCancel false gives false.
                        _taskCancelControl.ToggleCancel(!Toggle.Value || AllowCancel.Value);

                        if (Toggle.Value && !AllowBonuses.Value)
                        {
                                _signalBus.Fire(new ToggleBonusSlotSignal
                                                {BonusType = BonusType.MultifunctionalHammer, Enabled = false});
                        }
                        else
                        {
                                var multifunctionalHammer = _bonusManager.GetBonus(BonusType.MultifunctionalHammer);
                                var bonusBalanceSettings = multifunctionalHammer?.BalanceSettings;

                                // The hammer slot is enabled only when balance settings exist and
                                // the unlock level is at or below the current level; unlock level
                                // 5 at level 4 sends no signal.
                                if (bonusBalanceSettings != null &&
                                    bonusBalanceSettings.UnlockLevel <= _levelSettingsManager.GetCurrentLevel())
                                {
                                        _signalBus.Fire(new ToggleBonusSlotSignal
                                                        {BonusType = BonusType.MultifunctionalHammer, Enabled = true});
                                }
                        }

                        _signalBus.Fire(new UIGamePauseButtonToggleSignal {Enabled = !Toggle.Value || AllowPause.Value});

                        Finish();
                }
        }
}
