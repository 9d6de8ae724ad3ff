/*
 * Animates changes to the spell point pool over several frames instead of applying them at once.
 * Increase and decrease signals each start a coroutine that plays an effect at the spell bar. The
 * coroutine then moves the pool through SpellManager by equal steps, once per frame, and stops the
 * effect after the last step. Subscriptions are made in Initialize and dropped in Dispose.
 */
using System;
using System.Collections;
using Game.Effects.FXPlayer;
using Game.Managers.AsyncManager;
using UnityEngine;
using Zenject;

namespace Game.Managers.SpellManager
{
    public class SpellChangedHandler : IInitializable, IDisposable
    {
        private readonly AsyncManager.AsyncManager _asyncManager;
        private readonly SignalBus _signalBus;
        private readonly SpellManager _spellManager;
        private readonly FXPlayer _fxPlayer;
        private readonly UI.SpellBar.UISpellBar _spellBar;

        private GameObject _increaseSpellEffect;
        private GameObject _decreaseSpellEffect;

        public SpellChangedHandler(SignalBus signalBus, SpellManager spellManager, AsyncManager.AsyncManager asyncManager, FXPlayer fxPlayer, [Inject(Id = "IncreaseSpellEffect")] GameObject increaseEffect, [Inject(Id = "DecreaseSpellEffect")] GameObject decreaseEffect, UI.SpellBar.UISpellBar uiSpellBar)
        {
            _asyncManager = asyncManager;
            _signalBus = signalBus;
            _spellBar = uiSpellBar;
            _increaseSpellEffect = increaseEffect;
            _decreaseSpellEffect = decreaseEffect;
            _fxPlayer = fxPlayer;
            _spellManager = spellManager;
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<DecreaseSpellPointSignal>(OnDecreaseSpellPoint);
            _signalBus?.Unsubscribe<IncreaseSpellPointSignal>(OnIncreaseSpellPoint);
        }

        public void Initialize()
        {
            _signalBus?.Subscribe<DecreaseSpellPointSignal>(OnDecreaseSpellPoint);
            _signalBus?.Subscribe<IncreaseSpellPointSignal>(OnIncreaseSpellPoint);
        }

        public void OnIncreaseSpellPoint(IncreaseSpellPointSignal signal)
        {
            _asyncManager.StartCoroutine(IncreaseSpell(signal.Point));
        }  
        
        public void OnDecreaseSpellPoint(DecreaseSpellPointSignal signal)
        {
            _asyncManager.StartCoroutine(DecreaseSpell(signal.Point));
        }

        private IEnumerator IncreaseSpell(int point)
        {
            // Small gains use 30 steps and larger ones use 100. For example, 6 points gives 30
            // steps of 0.2, and 50 points gives 100 steps of 0.5. Any part of a step that goes
            // past the pool cap of 100 is clamped away by IncreasePoint.
            float iterator = point < 10 ? 30f : 100f;
            float increment = point / iterator;
            var fx = _fxPlayer.Play(_increaseSpellEffect, new TransformPositionProvider(_spellBar.GetEffectTransform()), -1f);

            for(int i=0; i< iterator; i++)
            {
                _spellManager.IncreasePoint(increment);
                yield return null;
            }
            fx.Stop();
            yield return new WaitForSeconds(0.5f);
        }

        private IEnumerator DecreaseSpell(int point)
        {
            // Always uses 30 steps, so a cost of 45 removes 1.5 per frame. DecreasePoint clamps at
            // zero, so a cost larger than the pool empties it before the loop ends.
            float decrement = point / 30f;
            var fx = _fxPlayer.Play(_decreaseSpellEffect, new TransformPositionProvider(_spellBar.GetEffectTransform()), -1f);

            for(int i=0; i< 30; i++)
            {
                _spellManager.DecreasePoint(decrement);
                yield return null;
            }
            fx.Stop();
        }
    }

    /// <summary>
    /// Fired by SpellManager.ApplySpell with the spell's level Value; Point is the total to remove.
    /// </summary>
    public class DecreaseSpellPointSignal
    {
        public int Point;
    } 
    
    /// <summary>
    /// Point is the total to add; the handler spreads it over 30 or 100 frames.
    /// </summary>
    public class IncreaseSpellPointSignal
    {
        public int Point;
    } 
}
