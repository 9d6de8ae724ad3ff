/*
 * Turns spell start and stop signals into booster changes on the injected booster provider.
 * Acceleration applies the spell value and is reset to 1 on stop; additional resources applies a
 * FullEnegre booster of equal Food, Gold and Wood stacks and clears it with an empty array on
 * stop. Subscriptions are made in the constructor and removed in Dispose, Initialize does nothing,
 * and other spell types are ignored.
 */
using System;
using Game.Entities.Enums;
using Game.Managers.BoosterManager.Interfaces;
using Game.Managers.SpellManager;
using Game.Managers.SpellManager.Signals;
using Zenject;

namespace Game.Entities.Interactable.Handlers
{
  public class SpellHandler : IInitializable, IDisposable
  {
    private readonly SignalBus _signalBus;
    private readonly IBoosterProvider _boosterProvider;

    public SpellHandler(SignalBus signalBus, IBoosterProvider boosterProvider)
    {
      _signalBus = signalBus;
      _boosterProvider = boosterProvider;

      _signalBus.Subscribe<SpellStartedSignal>(OnSpellStarted);
      _signalBus.Subscribe<SpellStopedSignal>(OnSpellStoped);
    }

    private void OnSpellStarted(SpellStartedSignal signal)
    {
      switch (signal.SpellType)
      {
        case ESpellType.Acceleration:
          _boosterProvider.AppliedBooster(BoosterType.Acceleration, signal.Value);
          break;
        case ESpellType.AdditionalResources:
          // Each stack gets the spell value cast to int, which truncates toward zero, so a value
          // of 2.7 gives 2 of each resource.
          _boosterProvider.AppliedBooster(BoosterType.FullEnegre, new []
          {
            new ResourceStack()
            {
              ResourceType = EResourceType.Food,
              EffectType = EResourceEffectType.Food,
              ResourceCount = (int)signal.Value
            },
            new ResourceStack()
            {
              ResourceType = EResourceType.Gold,
              EffectType = EResourceEffectType.Gold,
              ResourceCount = (int)signal.Value
            },
            new ResourceStack()
            {
              ResourceType = EResourceType.Wood,
              EffectType = EResourceEffectType.Wood,
              ResourceCount = (int)signal.Value
            },
          });
          break;
      }
    }

    private void OnSpellStoped(SpellStopedSignal signal)
    {
      switch (signal.SpellType)
      {
        case ESpellType.Acceleration:
          // Resets to 1 rather than to whatever value was applied at start.
          _boosterProvider.AppliedBooster(BoosterType.Acceleration, 1f);
          break;
        case ESpellType.AdditionalResources:
          _boosterProvider.AppliedBooster(BoosterType.FullEnegre, new ResourceStack[]{});
          break;
      }
    }

    public void Initialize()
    {
    }

    public void Dispose()
    {
      _signalBus?.Unsubscribe<SpellStartedSignal>(OnSpellStarted);
      _signalBus?.Unsubscribe<SpellStopedSignal>(OnSpellStoped);
    }
  }
}
