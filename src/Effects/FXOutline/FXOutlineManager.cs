/*
 * Keeps at most one pooled outline per provider. Show spawns an outline on the first request and
 * afterwards reinitializes and moves the existing one. Hide returns it to the pool, and Invisible
 * toggles it without releasing it. On GameOver or Victory every outline is despawned and Show
 * stops working for the rest of the manager's life.
 */
namespace Game.Effects.FXOutline
{
    using System;
    using System.Collections.Generic;
    using Game.Entities.Interactable.Interfaces;
    using Game.Managers.GameManager;
    using Game.Managers.GameManager.Signals;
    using Zenject;

    public class FXOutlineManager : IDisposable
    {
        private readonly FXOutline.Pool _outlinePool;
        private readonly SignalBus      _signalBus;

        /// <summary>
        /// Set on game over or victory and never cleared, so Show does nothing from then on.
        /// </summary>
        private bool _unspawned;

        private readonly Dictionary<IOutlineProvider, FXOutline> _outlines = new Dictionary<IOutlineProvider, FXOutline>();

        public FXOutlineManager(FXOutline.Pool outlinePool, SignalBus signalBus)
        {
            this._outlinePool = outlinePool;
            
            this._signalBus = signalBus;
            this._signalBus?.Subscribe<GameStateChangedSignal>(this.OnGameStateChanged);
        }

        public void Show(IOutlineProvider provider, FXOutline.EOutlineType type)
        {
            if (this._unspawned)
            {
                return;
            }
            
            if (!this._outlines.ContainsKey(provider))
            {
                // The type comes from the caller, while thickness and size come from the
                // provider's settings.
                var fxOutline = this._outlinePool.Spawn(type, provider.GetOutlineSettings().Thickness, provider.GetOutlineSettings().Size);

                this._outlines.Add(provider, fxOutline);

                fxOutline.transform.position = provider.GetOutlinePosition();
            }
            else
            {
                this._outlines[provider].Reinitialize(type, provider.GetOutlineSettings().Thickness, provider.GetOutlineSettings().Size);
                this._outlines[provider].transform.position = provider.GetOutlinePosition();
            }
        }

        public void Hide(IOutlineProvider provider)
        {
            if (this._outlines.ContainsKey(provider))
            {
                var outline = this._outlines[provider];
                this._outlines.Remove(provider);
                this._outlinePool.Despawn(outline);
            }
        }
        
        public void Invisible(IOutlineProvider provider, bool key)
        {
            if (this._outlines.ContainsKey(provider))
            {
                // Only the active state changes and the entry stays. Show's reuse path never
                // reactivates it, so a hidden outline stays hidden until Invisible is called with
                // true.
                this._outlines[provider].gameObject.SetActive(key);
            }
        }

        public void OnGameStateChanged(GameStateChangedSignal signal)
        {
            if (signal.NewGameState == GameState.GameOver || signal.NewGameState == GameState.Victory)
            {
                foreach (var outline in this._outlines.Values)
                {
                    this._outlinePool.Despawn(outline);
                }
                
                // The dictionary is cleared after the loop because removing entries while
                // enumerating it would throw.
                this._outlines.Clear();
                this._unspawned = true;
            }
        }

        public void Dispose()
        {
            this._signalBus?.Unsubscribe<GameStateChangedSignal>(this.OnGameStateChanged);
        }
    }
}
