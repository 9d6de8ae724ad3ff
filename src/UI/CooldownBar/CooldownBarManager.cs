/*
 * Shows a draining bar for each active cooldown, driven by start and stop signals. OnCooldownStart
 * takes a bar from the pool and records its timeout, Tick lowers every timeout and updates the
 * fill during unpaused gameplay, and OnCooldownStop or a Victory/GameOver state returns bars to
 * the pool. Two dictionaries, state to bar and bar to timeout, are kept in step by every add and
 * remove.
 */
#region NAMESPACES

using System.Collections.Generic;
using Game.Entities.Interactable.States;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.UI.CooldownBar.Signals;
using UnityEngine;
using Zenject;

#endregion

namespace Game.UI.CooldownBar
{
  public class CooldownBarManager : IInitializable, System.IDisposable, ITickable
  {
    private readonly CooldownBar.Pool      _cooldownBarPool;
    private readonly GameManager           _gameManager;
    private readonly GamePauseManager      _gamePauseManager;
    private readonly SignalBus             _signalBus;

    private readonly Dictionary<CooldownState, CooldownBar>  _currentBars = new Dictionary<CooldownState, CooldownBar>();
    private readonly Dictionary<CooldownBar, TimeoutData>    _timeouts    = new Dictionary<CooldownBar, TimeoutData>();

    private class TimeoutData
    {
      public float MaxTimeout;
      public float Timeout;

      public float GetProgress()
      {
        // Fill is remaining time over total, so the bar shrinks: MaxTime 4 and Time 3 start it at
        // 0.75, and one second later it reads 0.5.
        return Mathf.Clamp01(Timeout / MaxTimeout);
      }
    }

    public CooldownBarManager(SignalBus signalBus, CooldownBar.Pool cooldownBarPool,
                              GamePauseManager gamePauseManager, GameManager gameManager)
    {
      _signalBus = signalBus;
      _cooldownBarPool = cooldownBarPool;
      _gamePauseManager = gamePauseManager;
      _gameManager = gameManager;
    }

    public void Dispose()
    {
      _signalBus?.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
      _signalBus?.Unsubscribe<CooldownStartSignal>(OnCooldownStart);
      _signalBus?.Unsubscribe<CooldownStopSignal>(OnCooldownStop);
    }

    public void Initialize()
    {
      _signalBus?.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
      _signalBus?.Subscribe<CooldownStartSignal>(OnCooldownStart);
      _signalBus?.Subscribe<CooldownStopSignal>(OnCooldownStop);
    }

    public void Tick()
    {
      // Time only runs in Gameplay while unpaused; timeouts keep falling below zero, but clamping
      // holds the fill at 0.
      if (_gameManager.GetCurrentState() == GameState.Gameplay && !_gamePauseManager.IsPaused())
      {
        foreach (var pair in _timeouts)
        {
          pair.Value.Timeout -= Time.deltaTime;
          pair.Key.Fill.fillAmount = pair.Value.GetProgress();
        }
      }
    }

    private void OnGameStateChanged(GameStateChangedSignal signal)
    {
      // PreGameplay hides bars without dropping them, and Gameplay shows them again, so their
      // timeouts survive the transition.
      if (signal.NewGameState == GameState.PreGameplay)
      {
        foreach (var bar in _currentBars.Values)
          bar.Hide();
      }

      if (signal.NewGameState == GameState.Gameplay)
      {
        foreach (var bar in _currentBars.Values)
          bar.Show();
      }

      if (signal.NewGameState == GameState.Victory || signal.NewGameState == GameState.GameOver)
      {
        // Each bar leaves both maps and returns to the pool; clearing after the loop avoids
        // changing the dictionary while iterating it.
        foreach (var bar in _currentBars.Values)
        {
          _timeouts.Remove(bar);
          _cooldownBarPool.Despawn(bar);
        }

        _currentBars.Clear();
      }
    }

    private void OnCooldownStart(CooldownStartSignal signal)
    {
      // A second start for a state that already has a bar is ignored, keeping the first timeout.
      if (!_currentBars.ContainsKey(signal.State))
      {
        var bar = _cooldownBarPool.Spawn(signal.State);
        _currentBars.Add(signal.State, bar);
        _timeouts.Add(bar, new TimeoutData {MaxTimeout = signal.MaxTime, Timeout = signal.Time});
      }
    }

    private void OnCooldownStop(CooldownStopSignal signal)
    {
      if (_currentBars.ContainsKey(signal.State))
      {
        var bar = _currentBars[signal.State];
        _currentBars.Remove(signal.State);
        _timeouts.Remove(bar);
        _cooldownBarPool.Despawn(bar);
      }
    }

    #region API
    
    /// <summary>
    /// Changes visibility only; timeouts and pool membership stay as they are.
    /// </summary>
    public void ToggleVisibility(bool value)
    {
      foreach (var bar in _currentBars.Values)
      {
        if (value) bar.Show();
        else bar.Hide();
      }
    }
    
    #endregion
  }
}
