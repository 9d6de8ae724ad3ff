/*
 * Wires up cancel buttons for task targets: the installer registers a single manager and a pool of
 * button instances, and the manager keeps at most one pooled button per target. A button goes back
 * to the pool when the manager sees a TaskRemovedSignal for its task's target. All buttons go back
 * when the game state becomes Victory or GameOver. The manager only hears these signals between
 * Initialize and Dispose, which Zenject calls because its interfaces are bound.
 */
using System.Linq;
using Game.UI.GameCanvas;
using UnityEngine;
using Zenject;

namespace Game.UI.CancelButton
{
	public class CancelButtonInstaller : Installer<CancelButtonInstaller>
	{
		[Inject(Id = "CancelButtonPrefab")]
		public GameObject CancelButtonPrefab;

		public override void InstallBindings()
		{
			Container.BindInterfacesAndSelfTo<CancelButtonManager>().AsSingle().NonLazy();
			// Three buttons are created up front, each named CancelButton and parented under the
			// game canvas child called CancelButton.
			Container.BindMemoryPool<CancelButton, CancelButton.Pool>()
				.WithInitialSize(3)
				.FromComponentInNewPrefab(CancelButtonPrefab)
				.WithGameObjectName("CancelButton")
				.UnderTransform(x => x.Container.Resolve<UIGameCanvas>().transform.Find("CancelButton"))
				.NonLazy();
		}
	}
	
	public class CancelButtonManager : IInitializable, System.IDisposable
	{
		private readonly SignalBus _signalBus;
		private readonly CancelButton.Pool _cancelButtonPool;
		private readonly System.Collections.Generic.Dictionary<Managers.TaskManager.ITaskTarget, CancelButton> _cancelButtons = new System.Collections.Generic.Dictionary<Managers.TaskManager.ITaskTarget, CancelButton>();
	
		public CancelButtonManager(CancelButton.Pool cancelButtonPool, SignalBus signalBus)
		{
			_cancelButtonPool = cancelButtonPool;
			_signalBus = signalBus;
		}
	
		public void Spawn(Managers.TaskManager.ITaskTarget target)
		{
			// A second Spawn for a target that already has a button is ignored, so a target never
			// gets two buttons.
			if (!_cancelButtons.ContainsKey(target))
			{
				_cancelButtons.Add(target, _cancelButtonPool.Spawn(target));
			}
		}
	
		public void Remove(Managers.TaskManager.ITaskTarget target)
		{
			if (_cancelButtons.ContainsKey(target))
			{
				var cancelButton = _cancelButtons[target];
				_cancelButtons.Remove(target);
				_cancelButtonPool.Despawn(cancelButton);
			}
		}
	
		public void Initialize()
		{
			_signalBus.Subscribe<Managers.TaskManager.Signals.TaskRemovedSignal>(OnTaskRemoved);
			_signalBus.Subscribe<Managers.GameManager.Signals.GameStateChangedSignal>(OnGameStateChanged);
		}
	
		public void Dispose()
		{
			_signalBus.Unsubscribe<Managers.TaskManager.Signals.TaskRemovedSignal>(OnTaskRemoved);
			_signalBus.Unsubscribe<Managers.GameManager.Signals.GameStateChangedSignal>(OnGameStateChanged);
		}
	
		public void OnGameStateChanged(Managers.GameManager.Signals.GameStateChangedSignal signal)
		{
			if (signal.NewGameState == Managers.GameManager.GameState.Victory ||
			    signal.NewGameState == Managers.GameManager.GameState.GameOver)
			{
				while (_cancelButtons.Count > 0)
				{
					// Keys are copied to an array on each pass because Remove changes the
					// dictionary, which must not happen while its key collection is being
					// enumerated.
					Remove(_cancelButtons.Keys.ToArray()[0]);
				}
			}
		}
	
		public void OnTaskRemoved(Managers.TaskManager.Signals.TaskRemovedSignal signal)
		{
			var target = signal.Task.GetTarget();
			if (_cancelButtons.ContainsKey(target))
			{
				Remove(target);
			}
		}
	}
}
