/*
 * Grants a one-off resource reward when the BonusResources spell starts. The reward is built once
 * in the constructor by scaling a base of one food and one wood by the spell's FloatValue0. On
 * each start signal the reward is pushed into the resource manager. One drop effect per resource
 * is then played from that spell's button in the spell bar.
 */
using System;
using System.Linq;
using Game.Entities;
using Game.Entities.Enums;
using Game.Helpers;
using Game.Managers.SpellManager.Signals;
using Game.UI.SpellBar;
using Zenject;

namespace Game.Managers.SpellManager
{
    public class SpellBonusResourcesHandler : IDisposable
    {
        private readonly SignalBus _signalBus;
        private readonly UISpellBar _uiSpell;
        private readonly Game.Effects.FXDropResources.FXDropResourcesManager _fxDropResourcesManager;
        private readonly Game.Managers.ResourceManager.ResourceManager _resourceManager;
        private readonly SpellManager _spellManager;

        /// <summary>
        /// Base reward before scaling; the constructor replaces it with the scaled copy.
        /// </summary>
        private ResourceStack[] _oneResourceStack = new[]
        {
            new ResourceStack()
            {
                ResourceType = EResourceType.Food,
                ResourceCount = 1,
                EffectType = EResourceEffectType.Food
            },
            new ResourceStack()
            {
                ResourceType = EResourceType.Wood,
                ResourceCount = 1,
                EffectType = EResourceEffectType.Wood
            },
        };

        public SpellBonusResourcesHandler(SignalBus signalBus, UISpellBar uiSpellBar, SpellManager spellManager, Effects.FXDropResources.FXDropResourcesManager fxDropResourcesManager, Managers.ResourceManager.ResourceManager resourceManager)
        {
            _signalBus = signalBus;
            _uiSpell = uiSpellBar;
            _fxDropResourcesManager = fxDropResourcesManager;
            _resourceManager = resourceManager;
            _spellManager = spellManager;

            var spellType = ESpellType.BonusResources;
            // The cast truncates, so a FloatValue0 of 5.7 gives a multiplier of 5 and each stack
            // is multiplied by 5. A BonusResources entry must exist in the balance settings,
            // because GetSpellBalanceSettings returns null otherwise.
            var multiplyCount = (int)_spellManager.GetSpellBalanceSettings(spellType).FloatValue0;
            _oneResourceStack = _oneResourceStack.Select(x => x * multiplyCount).ToArray();
            
            _signalBus.Subscribe<SpellStartedSignal>(OnSpellStarted);
            _signalBus.Subscribe<SpellStopedSignal>(OnSpellStoped);
        }

        public void OnSpellStarted(SpellStartedSignal signal)
        {
            if (signal.SpellType == ESpellType.BonusResources)
            {
                _resourceManager.Push(_oneResourceStack);

                var pos = _uiSpell.GetSpellButton(signal.SpellType).GetRectTransform().position;
                
                _oneResourceStack.ForEach(x =>
                {
                    // Each stack goes in its own one-element array, so every resource type gets a
                    // separate drop effect from the same position.
                    _fxDropResourcesManager.DropResources(pos, new []{x}, false);
                });
            }
        }

        public void OnSpellStoped(SpellStopedSignal signal)
        {
        }

        public void Dispose()
        {
            // TryUnsubscribe does not throw when a subscription is absent.
            _signalBus.TryUnsubscribe<SpellStartedSignal>(OnSpellStarted);
            _signalBus.TryUnsubscribe<SpellStopedSignal>(OnSpellStoped);
        }
    }
}
