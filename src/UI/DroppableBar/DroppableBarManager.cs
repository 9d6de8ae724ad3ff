/*
 * Drives two kinds of filling progress bars from start, change and stop signals: one kind for
 * single producing states and one for states worked by several workers. Each kind keeps a
 * state-to-bar map and a bar-to-timeout map that the handlers update together. Tick lowers each
 * timeout by frame time times a speed during unpaused gameplay and writes the resulting progress
 * into the bar's fill. Bars come from two pools and go back to them on stop, and droppable bars
 * also on Victory or GameOver.
 */
#region NAMESPACES

using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Entities.Interactable.States;
using Game.UI.DroppableBar.Signals;

#endregion

namespace Game.UI.DroppableBar
{
  public class DroppableBarManager : IInitializable, System.IDisposable, ITickable
  {
    private readonly SignalBus _signalBus;
    private readonly GamePauseManager _gamePauseManager;
    private readonly GameManager _gameManager;

    private readonly DroppableBar.Pool _droppableBarPool;
    private readonly SeveralWorkerBar.Pool _severalWorkerBarPool;

    private readonly Dictionary<BaseState, DroppableBar> _bars = new Dictionary<BaseState, DroppableBar>();
    private readonly Dictionary<DroppableBar, TimeoutData> _timeouts = new Dictionary<DroppableBar, TimeoutData>();

    private readonly Dictionary<BaseState, SeveralWorkerBar> _severalWorkerBars =
      new Dictionary<BaseState, SeveralWorkerBar>();

    private readonly Dictionary<SeveralWorkerBar, SWTimeoutData> _severalWorkerTimeouts =
      new Dictionary<SeveralWorkerBar, SWTimeoutData>();

    public DroppableBarManager(SignalBus signalBus, GamePauseManager gamePauseManager,
                               GameManager gameManager, DroppableBar.Pool droppableBarPool,
                               SeveralWorkerBar.Pool severalWorkerBarPool)
    {
      _droppableBarPool = droppableBarPool;
      _severalWorkerBarPool = severalWorkerBarPool;
      _gameManager = gameManager;
      _gamePauseManager = gamePauseManager;
      _signalBus = signalBus;
    }

    public void Dispose()
    {
      _signalBus.Unsubscribe<DroppableProducingStartSignal>(OnDroppableProducingStart);
      _signalBus.Unsubscribe<DroppableProducingStopSignal>(OnDroppableProducingStop);
      _signalBus.Unsubscribe<DroppableProducingChangedSignal>(OnDroppableProducingChanged);
      _signalBus?.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
    }

    public void Tick()
    {
      // Bars freeze while paused or outside Gameplay.
      if (!_gamePauseManager.IsPaused() && _gameManager.GetCurrentState() == GameState.Gameplay)
      {
        foreach (var pair in _timeouts)
        {
          // Speed scales the countdown: Speed 2 on a Value of 10 fills the bar in 5 seconds.
          pair.Value.Timeout -= Time.deltaTime * pair.Value.Speed;
          pair.Key.Fill.fillAmount = pair.Value.GetProgress();
        }

        foreach (var pair in _severalWorkerTimeouts)
        {
          // Each worker beyond the first adds WorkerKoef - 1 to the rate: Speed 1, 3 workers and
          // WorkerKoef 1.5 give 1 + 2 * 0.5 = 2, while one worker leaves the rate at Speed.
          pair.Value.Timeout -= Time.deltaTime * (pair.Value.Speed + (pair.Value.WorkerCount - 1) * (pair.Value.WorkerKoef - 1));
          pair.Key.Fill.fillAmount = pair.Value.GetProgress();
        }
      }
    }

    public void Initialize()
    {
      _signalBus.Subscribe<SeveralWorkerInteractStartSignal>(OnSeveralWorkerInteractStart);
      _signalBus.Subscribe<SeveralWorkerInteractStopSignal>(OnSeveralWorkerInteractStop);
      _signalBus.Subscribe<SeveralWorkerInteractChangedSignal>(OnSeveralWorkerInteractChanged);

      _signalBus.Subscribe<DroppableProducingStartSignal>(OnDroppableProducingStart);
      _signalBus.Subscribe<DroppableProducingStopSignal>(OnDroppableProducingStop);
      _signalBus.Subscribe<DroppableProducingChangedSignal>(OnDroppableProducingChanged);

      _signalBus?.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
    }

    public void OnSeveralWorkerInteractStop(SeveralWorkerInteractStopSignal signal)
    {
      if (_severalWorkerBars.ContainsKey(signal.State))
      {
        var bar = _severalWorkerBars[signal.State];
        _severalWorkerBars.Remove(signal.State);
        _severalWorkerTimeouts.Remove(bar);
        _severalWorkerBarPool.Despawn(bar);
      }
    }

    public void OnSeveralWorkerInteractChanged(SeveralWorkerInteractChangedSignal signal)
    {
      if (_severalWorkerBars.ContainsKey(signal.State))
      {
        var bar = _severalWorkerBars[signal.State];
        bar.Count.text = signal.WorkerCount.ToString();
        
        // Only the rate inputs change; the remaining Timeout is kept, so the bar continues from
        // its current fill at the new rate.
        if (_severalWorkerTimeouts.ContainsKey(bar))
        {
          _severalWorkerTimeouts[bar].Speed = signal.Speed;
          _severalWorkerTimeouts[bar].WorkerCount = signal.WorkerCount;
          _severalWorkerTimeouts[bar].WorkerKoef = signal.WorkerKoef;
        }
      }
    }
    
    public void OnSeveralWorkerInteractStart(SeveralWorkerInteractStartSignal signal)
    {
      // Dictionary.Add throws if the state already has a bar, so a state needs a stop before
      // another start.
      var bar = _severalWorkerBarPool.Spawn(signal.State);
      bar.Count.text = signal.WorkerCount.ToString();
      _severalWorkerBars.Add(signal.State, bar);
      // Timeout and MaxTimeout both start at Value, so progress begins at 0.
      _severalWorkerTimeouts.Add(bar, new SWTimeoutData { Timeout = signal.Value, MaxTimeout = signal.Value, Speed = signal.Speed, WorkerCount = signal.WorkerCount, WorkerKoef = signal.WorkerKoef});
    }
    
    public void OnDroppableProducingStart(DroppableProducingStartSignal signal)
    {
      var bar = _droppableBarPool.Spawn(signal.State);
      bar.Count.text = signal.WorkerCount.ToString();
      _bars.Add(signal.State, bar);
      _timeouts.Add(bar, new TimeoutData {Timeout = signal.Value, MaxTimeout = signal.Value, Speed = signal.Speed, WorkerCount = signal.WorkerCount});
    }

    /// <summary>
    /// A stop for a state with no bar has no effect.
    /// </summary>
    public void OnDroppableProducingStop(DroppableProducingStopSignal signal)
    {
      if (_bars.ContainsKey(signal.State))
      {
        var bar = _bars[signal.State];
        _bars.Remove(signal.State);
        _timeouts.Remove(bar);
        _droppableBarPool.Despawn(bar);
      }
    }

    public void OnDroppableProducingChanged(DroppableProducingChangedSignal signal)
    {
      if (_bars.ContainsKey(signal.State))
      {
        var bar = _bars[signal.State];
        bar.Count.text = signal.WorkerCount.ToString();
        if (_timeouts.ContainsKey(bar))
        {
          _timeouts[bar].Speed = signal.Speed;
          _timeouts[bar].WorkerCount = signal.WorkerCount;
        }
      }
    }
    
    public void OnGameStateChanged(GameStateChangedSignal signal)
    {
      // Only the droppable maps are cleared here; several-worker bars are removed only by their
      // stop handler.
      if (signal.NewGameState == GameState.Victory || signal.NewGameState == GameState.GameOver)
      {
        foreach (var bar in _bars.Values)
        {
          _timeouts.Remove(bar);
          _droppableBarPool.Despawn(bar);
        }
        _bars.Clear();
      }
    }

    /// <summary>
    /// Progress is elapsed time over total, so the bar fills: a Value of 10 with 4 left reads 0.6,
    /// and an overrun below zero clamps to 1.
    /// </summary>
    public class TimeoutData
    {
      public float MaxTimeout;
      public float Timeout;
      public float Speed;
      public int WorkerCount;

      public float GetProgress()
      {
        return Mathf.Clamp01(1.0f - Timeout / MaxTimeout);
      }
    }
    
    /// <summary>
    /// Adds the per-extra-worker factor used in the several-worker rate in Tick.
    /// </summary>
    public class SWTimeoutData : TimeoutData
    {
      public float WorkerKoef;
    }
  }
}
