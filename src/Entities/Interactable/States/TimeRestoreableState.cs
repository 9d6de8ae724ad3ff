/*
 * A restoreable state that rewards the player with level time, or with spell points on the Relax
 * difficulty, each time an interaction finishes. Enter reads the difficulty from the active save
 * storage and on Relax swaps in the easy balance settings, so later reads of Give use them.
 * OnInteractionFinished fires the matching signal, plays the finish effect and then runs the base
 * handling.
 */
using Game.Effects;
using Game.Entities.Enums;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Settings;
using Game.Helpers;
using Game.Managers.BoosterManager.Interfaces;
using Game.Managers.GameManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.SpellManager;
using Game.Managers.TimeManager.Signals;
using Game.UI.Hint;
using Game.UI.Hint.Interfaces;
using System.Linq;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable.States
{
    public class TimeRestoreableState : RestoreableState
    {
        private ISaveManager _saveManager;

        [SerializeField] private BalanceSettings _easyDifficultBalanceSettings;

        private EGameDifficulty _gameDifficulty;

        [Inject]
        public void Construct(ISaveManager saveManager)
        {
            _saveManager = saveManager;
        }

        public override void Enter()
        {
            base.Enter();

            _gameDifficulty = _saveManager.GetActiveStorage().GetGameDifficulty();
            // base.Enter has already run, so only code after this swap sees the easy settings.
            if (_gameDifficulty == EGameDifficulty.Relax)
            {
                BalanceSettings = _easyDifficultBalanceSettings;
            }
        }

        public override void OnInteractionFinished(int multiplier = 1)
        {
            if (_gameDifficulty == EGameDifficulty.Relax)
            {
                // The amount is 0 when there are no settings, no Give list or no matching stack.
                var time = GetBalanceSettings()?.Give?.FirstOrDefault(x => x.ResourceType == EResourceType.SpellPoint)
                    ?.ResourceCount ?? 0;

                _signalBus.Fire(new IncreaseSpellPointSignal() { Point = time });
            }
            else
            {
                var time = GetBalanceSettings()?.Give?.FirstOrDefault(x => x.ResourceType == EResourceType.Time)
                               ?.ResourceCount ?? 0;

                _signalBus.Fire(new IncreaseLevelTimeSignal() { Value = time });

            }

            if (FXSettings.OnFinished != null)
            {
                _fxPlayer.Play(FXSettings.OnFinished,
                    new Effects.FXPlayer.VectorPositionProvider(GetFXPosition()));
            }

            base.OnInteractionFinished(multiplier);
        }

        /// <summary>
        /// Boosters are ignored here, and the base handling is not run.
        /// </summary>
        public override void AppliedBooster(BoosterType boosterType, params object[] args)
        {
        }
    }
}
