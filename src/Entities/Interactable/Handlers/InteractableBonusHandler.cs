/*
 * Turns bonus start, stop and cancel signals into effects on this interactable. Quick resource
 * recovery sets the recovery speed multiplier to the injected acceleration and back to 1, and
 * toggles the restorable light only when the provider accepts the change. The multifunctional
 * hammer arms the input handler with a callback, shows the hammer FX and starts lighting. When the
 * player uses it, the FX plays, and on completion the bonus is applied with the configured
 * multiplier and stop and update signals are fired. While a hammer bonus is handled, the class
 * also listens for update signals so it can rearm or disarm as availability changes.
 */
using System;
using Game.Effects.FXArrow;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Worker;
using Game.Managers.BonusManager;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BonusManager.Signals;
using Game.Systems.LightSystem;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable.Handlers
{
    public class InteractableBonusHandler : IDisposable
    {
        private readonly BonusManager _bonusManager;
        private readonly FXHammerManager _fxHammerManager;
        private readonly IBalanceSettingsProvider _balanceSettingsProvider;
        private readonly IRecoveryBonusProvider _recoveryBonusProvider;
        private readonly IHammerBonusProvider _hammerBonusProvider;
        private readonly IInputHandler _inputHandler;
        private readonly IBonusEffectProvider _bonusEffectProvider;

        /// <summary>
        /// Multiplier handed to the recovery provider while quick recovery is active. It is 1.0
        /// unless a value bound with this Id is injected.
        /// </summary>
        [Inject(Id = "BonusAcceleration")] private float _acceleration = 1.0f;

        private readonly SignalBus _signalBus;

        /// <summary>
        /// True while the hammer bonus is armed, or ignored, on this target. StopEffects clears it,
        /// and so does OnUpdateBonus when the bonus becomes unavailable.
        /// </summary>
        private bool _isActiveHammerBonus;
        /// <summary>
        /// True from the moment the player uses the armed hammer until its FX completes. It stops a
        /// new start from rearming and stops a stop signal from tearing the effects down during the
        /// application.
        /// </summary>
        private bool _isApplyingHammerBonus;
        /// <summary>
        /// Tracks the UpdateBonusSignal subscription so that Listen and Unlisten each act only
        /// once.
        /// </summary>
        private bool _isListen;

        [Inject]
        public InteractableBonusHandler(SignalBus signalBus, IRecoveryBonusProvider recoveryBonusProvider,
            IHammerBonusProvider hammerBonusProvider, IBonusEffectProvider bonusEffectProvider,
            IInputHandler inputHandler, BonusManager bonusManager, FXHammerManager fxHammerManager,
            IBalanceSettingsProvider balanceSettingsProvider)
        {
            _bonusManager = bonusManager;
            _signalBus = signalBus;
            _inputHandler = inputHandler;
            _bonusEffectProvider = bonusEffectProvider;
            _recoveryBonusProvider = recoveryBonusProvider;
            _hammerBonusProvider = hammerBonusProvider;
            _fxHammerManager = fxHammerManager;
            _balanceSettingsProvider = balanceSettingsProvider;

            _signalBus?.Subscribe<StartBonusSignal>(OnStartBonus);
            // A cancel is routed to the same handler as a stop.
            _signalBus?.Subscribe<CancelBonusSignal>(OnStopBonus);
            _signalBus?.Subscribe<StopBonusSignal>(OnStopBonus);
        }

        public void OnStartBonus(StartBonusSignal bonusType)
        {
            switch (bonusType.BonusType)
            {
                case BonusType.QuickResourceRecovery:
                    // The restorable light starts only if the provider accepts the multiplier, so
                    // a refused change shows no effect.
                    if (_recoveryBonusProvider.TrySetSpeedMultiplier(_acceleration))
                    {
                        _bonusEffectProvider.StartLightRestorable();
                    }

                    break;
                case BonusType.MultifunctionalHammer:
                    // Listening starts before the applying check, so update signals are handled
                    // even while an earlier application is still running.
                    Listen();
                    if (_isApplyingHammerBonus)
                    {
                        return;
                    }

                    // Targets that ignore the hammer bonus are marked active without arming input
                    // or showing effects, so OnUpdateBonus takes its active branch instead of
                    // restarting.
                    if ((_hammerBonusProvider as IIgnoreBonusProvider)?.IsIgnoreHammerBonus() == true)
                    {
                        _isActiveHammerBonus = true;
                        break;
                    }

                    if (_hammerBonusProvider.IsAvailableBonus())
                    {
                        _isActiveHammerBonus = true;
                        // The callback runs when the input handler reports that the player used
                        // the bonus. It stops the lighting and sets the applying flag before the
                        // FX starts.
                        _inputHandler.StartBonus(() =>
                        {
                            _bonusEffectProvider.StopLighting();
                            _isApplyingHammerBonus = true;
                            _hammerBonusProvider.SetApplyingBonus(true);
                            // The completion callback clears the provider's applying flag and
                            // tears the effects down. It then announces the application and
                            // applies the bonus with the multiplier from the bonus manager's
                            // balance settings for this bonus type.
                            _fxHammerManager.Apply(_hammerBonusProvider, () =>
                            {
                                _hammerBonusProvider.SetApplyingBonus(false);
                                StopEffects();
                                _signalBus.Fire(new HammerBonusApplied {Target = _hammerBonusProvider});
                                _hammerBonusProvider.ApplyHammerBonus(_bonusManager.GetBonus(bonusType.BonusType).BalanceSettings
                                    .Multiplier);
                                _signalBus.Fire(new UpdateBonusSignal {BonusType = bonusType.BonusType});
                            });
                            // Fired right after the FX starts. The stop handler therefore sees
                            // _isApplyingHammerBonus as true, skips StopEffects and only
                            // unsubscribes from updates.
                            _signalBus.Fire(new StopBonusSignal {BonusType = bonusType.BonusType});
                        });
                        _fxHammerManager.Show(_hammerBonusProvider);
                        _bonusEffectProvider.StartLighting();
                        break;
                    }

                    break;
            }
        }

        public void OnStopBonus(StopBonusSignal bonusType)
        {
            switch (bonusType.BonusType)
            {
                case BonusType.QuickResourceRecovery:
                    if (_recoveryBonusProvider.TrySetSpeedMultiplier(1.0f))
                    {
                        _bonusEffectProvider.StopLightRestorable();
                    }

                    break;
                case BonusType.MultifunctionalHammer:
                    // Effects are torn down only when the bonus was armed and is not being
                    // applied. An application in progress cleans up in its own completion
                    // callback.
                    if (_isActiveHammerBonus && !_isApplyingHammerBonus)
                    {
                        StopEffects();
                    }

                    // Unsubscribes in every case, so update signals are ignored after a stop until
                    // the next start.
                    Unlisten();
                    break;
            }
        }

        /// <summary>
        /// Resets both flags and undoes everything arming showed: the FX, the input mode and the
        /// lighting.
        /// </summary>
        private void StopEffects()
        {
            _isActiveHammerBonus = false;
            _isApplyingHammerBonus = false;
            _fxHammerManager.Hide(_hammerBonusProvider);
            _inputHandler.StopBonus();
            _bonusEffectProvider.StopLighting();
        }

        public void OnUpdateBonus(UpdateBonusSignal bonusType)
        {
            switch (bonusType.BonusType)
            {
                case BonusType.MultifunctionalHammer:
                    // When the bonus is not active, the handler unlistens first so that the Listen
                    // inside OnStartBonus subscribes afresh before trying to arm again.
                    if (!_isActiveHammerBonus)
                    {
                        Unlisten();
                        OnStartBonus(new StartBonusSignal {BonusType = bonusType.BonusType});
                    }
                    else
                    {
                        // When the bonus is active but no longer available, it is disarmed as in
                        // StopEffects, but _isApplyingHammerBonus is left unchanged.
                        if (!_hammerBonusProvider.IsAvailableBonus())
                        {
                            _isActiveHammerBonus = false;
                            _fxHammerManager.Hide(_hammerBonusProvider);
                            _inputHandler.StopBonus();
                            _bonusEffectProvider.StopLighting();
                        }
                    }

                    break;
            }
        }

        private void Listen()
        {
            if (!_isListen)
            {
                _signalBus?.Subscribe<UpdateBonusSignal>(OnUpdateBonus);
                _isListen = true;
            }
        }

        private void Unlisten()
        {
            if (_isListen)
            {
                _signalBus?.Unsubscribe<UpdateBonusSignal>(OnUpdateBonus);
                _isListen = false;
            }
        }

        /// <summary>
        /// Removes only the three constructor subscriptions. The update subscription is handled by
        /// Unlisten.
        /// </summary>
        public void Dispose()
        {
            _signalBus?.Unsubscribe<StartBonusSignal>(OnStartBonus);
            _signalBus?.Unsubscribe<CancelBonusSignal>(OnStopBonus);
            _signalBus?.Unsubscribe<StopBonusSignal>(OnStopBonus);
        }
    }
}
