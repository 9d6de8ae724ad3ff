/*
 * Lowers a trader's count when the hammer bonus is applied to an object whose single cost resource
 * matches the trader's single give resource. Initialize caches the trader's Give stacks from its
 * balance settings and subscribes; Dispose uses TryUnsubscribe, so it does not fail if Initialize
 * never ran.
 */
using System;
using Game.Entities.Interactable.Interfaces;
using Game.Managers.BonusManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable.Handlers
{
  public class TraderHammerHandler : IDisposable, IInitializable
  {
    private readonly SignalBus _signalBus;
    private readonly IStateController _traderController;

    private ResourceStack[] _giveResources;

    public TraderHammerHandler(IStateController traderController, SignalBus signalBus)
    {
      _signalBus = signalBus;
      _traderController = traderController;
    }

    public void Dispose()
    {
      _signalBus?.TryUnsubscribe<HammerBonusApplied>(OnHammerApplied);
    }

    public void Initialize()
    {
      _signalBus.Subscribe<HammerBonusApplied>(OnHammerApplied);
      _giveResources = (_traderController as IBalanceSettingsProvider)?.GetBalanceSettings().Give;
    }

    private void OnHammerApplied(HammerBonusApplied signal)
    {
      var stateController = signal.Target as IBalanceSettingsProvider;
      var stack = stateController?.GetBalanceSettings();
      if (stack != null && stack.Cost != null)
      {
        // Only one-to-one matches count and amounts are not compared: a one-stack Wood cost
        // against a one-stack Wood give matches, while a two-stack cost never does.
        if (stack.Cost.Length == 1 && _giveResources != null)
        {
          if (_giveResources.Length == 1 && _giveResources[0].ResourceType == stack.Cost[0].ResourceType)
          {
            (_traderController as TraderStateController)?.ForceDecreaseCount();
          }
        }
      }
    }
  }
}
