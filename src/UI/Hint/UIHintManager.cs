/*
 * Keeps at most one pooled hint per provider and controls how long it lives. GetHint spawns a hint
 * from the pool, records it against the provider and fades it in. The RemoveHint overloads drop
 * that record and hand the hint back to the pool only when its fade-out ends. Victory, game-over
 * and hide-all signals clear every record at once. Initialize subscribes to those signals and
 * Dispose drops the subscriptions.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Game.Managers.GameManager.Signals;
using Game.UI.Hint.Handlers;
using Game.UI.Hint.Interfaces;
using Game.UI.Hint.Signals;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.UI.Hint
{
    public class UIHintManager : IInitializable, IDisposable
    {
        /// <summary>
        /// Maps each provider to the hint currently shown for it. An entry is removed as soon as
        /// removal starts, while the hint may still be fading.
        /// </summary>
        private readonly Dictionary<IHintProvider, UIHint> _currentHints = new Dictionary<IHintProvider, UIHint>();
        private readonly UIHint.Pool _hintPool;
        private readonly SignalBus _signalBus;

        public UIHintManager(UIHint.Pool hintPool, SignalBus signalBus)
        {
            _signalBus = signalBus;
            _hintPool  = hintPool;
        }

        public UIHint GetHint(IHintProvider target, UIHint.UIHintType hintType)
        {
            // Unless the requested type has the NeedWater flag, the first shown hint whose type
            // contains every flag of hintType is removed, so a new hint of that kind replaces an
            // existing one.
            if (!hintType.HasFlag(UIHint.UIHintType.NeedWater))
                RemoveHint(hintType);
            // A provider holds one hint, so an older one is faded out fast before the new one is
            // recorded. This also keeps Add from throwing on a duplicate key.
            if (_currentHints.ContainsKey(target)) RemoveHint(target);

            var hint = _hintPool.Spawn(target, hintType);
            _currentHints.Add(target, hint);
            hint.FadeIn(() => { });
            return hint;
        }

        public UIHint GetActiveHint(IHintProvider target)
        {
            // Returns null when the provider has no recorded hint.
            if (_currentHints.ContainsKey(target)) return _currentHints[target];
            return null;
        }

        public void RemoveHint(IHintProvider target)
        {
            if (_currentHints.ContainsKey(target))
            {
                var hint = _currentHints[target];
                _currentHints.Remove(target);
                // Despawn runs in the fade callback, so the object goes back to the pool only
                // after the animation ends.
                hint.FadeFastOut(() => { _hintPool.Despawn(hint); });
            }
        }

        public void RemoveHint(IHintProvider target, UIHint hint)
        {
            // Acts only when the given hint is still the one recorded for the provider, so a stale
            // hint reference leaves a newer hint untouched.
            if (_currentHints.ContainsKey(target) && _currentHints[target] == hint)
            {
                _currentHints.Remove(target);
                hint.FadeOut(() => { _hintPool.Despawn(hint); });
            }
        }

        public void RemoveHint(UIHint hint)
        {
            // Linear search by value. The return right after Remove keeps the loop from resuming
            // on a changed dictionary, which would throw.
            foreach (var kv in _currentHints)
                if (kv.Value == hint)
                {
                    hint.FadeOut(() => { _hintPool.Despawn(hint); });
                    _currentHints.Remove(kv.Key);
                    return;
                }
        }

        public void RemoveHint(UIHint.UIHintType hintType)
        {
            foreach (var kv in _currentHints)
                if (kv.Value.GetHintType().HasFlag(hintType))
                {
                    kv.Value.FadeFastOut(() => { _hintPool.Despawn(kv.Value); });
                    _currentHints.Remove(kv.Key);
                    return;
                }
        }
        
        private void OnGameStateChanged(GameStateChangedSignal signal)
        {
            if (signal.NewGameState == Managers.GameManager.GameState.Victory ||
                signal.NewGameState == Managers.GameManager.GameState.GameOver)
                RemoveAllHint();
        }

        private void RemoveAllHint()
        {
            // All hints fade out fast. Clear runs right away, so the manager holds no records
            // while the fades still play.
            foreach (var kv in _currentHints)
                kv.Value.FadeFastOut(() => { _hintPool.Despawn(kv.Value); });
            _currentHints.Clear();
        }

        public void Initialize()
        {
            // Null-conditional calls let the manager work without a signal bus, only without
            // automatic clearing.
            _signalBus?.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
            _signalBus?.Subscribe<HideAllHintSignal>(RemoveAllHint);
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
            _signalBus?.Unsubscribe<HideAllHintSignal>(RemoveAllHint);
        }
    }
}
