/*
 * Drives tapable progress bars through signals: it declares the started, stopped and updated
 * signals and binds a single TapableBarManager and the bar pool. The manager keeps one bar per
 * BaseState in a dictionary. A started signal spawns and records a bar, an updated signal sets its
 * fill, and a stopped signal removes and despawns it. Signals for states with no recorded bar are
 * ignored.
 */
using Game.Managers.TaskManager;
using Game.UI.GameCanvas;
using Game.UI.TapableBar.Signals;
using UnityEngine;
using Zenject;

namespace Game.UI.TapableBar
{
    [CreateAssetMenu(fileName = "TapableBarInstaller", menuName = "Installers/TapableBarInstaller")]
    public class TapableBarInstaller : ScriptableObjectInstaller<TapableBarInstaller>
    {
        public GameObject TapableBarPrefab;

        public override void InstallBindings()
        {
            Container.DeclareSignal<TapableBarStartedSignal>();
            Container.DeclareSignal<TapableBarStopedSignal>();
            Container.DeclareSignal<TapableBarUpdatedSignal>();
            
            // NonLazy builds the manager at startup, and binding its interfaces lets Zenject call
            // Initialize and Dispose, which add and remove the signal subscriptions.
            Container.BindInterfacesAndSelfTo<TapableBarManager>().AsSingle().NonLazy();
            
            // Two bars are made up front and parented under the child named "TapableBar" of the
            // resolved UIGameCanvas.
            Container
                .BindMemoryPool<TapableBar, TapableBar.Pool>()
                .WithInitialSize(2)
                .FromComponentInNewPrefab(TapableBarPrefab)
                .WithGameObjectName("TapableBar")
                .UnderTransform(x => x.Container.Resolve<UIGameCanvas>().transform.Find("TapableBar"))
                .NonLazy();
        }
    }

    public class TapableBarManager : IInitializable, System.IDisposable
    {
        private readonly SignalBus _signalBus;
        private readonly TapableBar.Pool _tapableBarPool;
        /// <summary>
        /// Holds the bars now on screen, one per state. A bar is spawned when its state is added
        /// and despawned when the state is removed.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<Entities.Interactable.States.BaseState, TapableBar> _currentBars = new();

        public TapableBarManager(TapableBar.Pool tapableBarPool, SignalBus signalBus)
        {
            _tapableBarPool = tapableBarPool;
            _signalBus = signalBus;
        }

        public void Dispose()
        {
            // Removes the same three handlers that Initialize adds.
            _signalBus?.Unsubscribe<TapableBarStartedSignal>(OnTapableBarStarted);
            _signalBus?.Unsubscribe<TapableBarStopedSignal>(OnTapableBarStoped);
            _signalBus?.Unsubscribe<TapableBarUpdatedSignal>(OnTapableBarUpdated);
        }

        public void Initialize()
        {
            _signalBus?.Subscribe<TapableBarStartedSignal>(OnTapableBarStarted);
            _signalBus?.Subscribe<TapableBarStopedSignal>(OnTapableBarStoped);
            _signalBus?.Subscribe<TapableBarUpdatedSignal>(OnTapableBarUpdated);
        }


        public void OnTapableBarStarted(TapableBarStartedSignal signal)
        {
            // A second started signal for a state that already has a bar changes nothing, and its
            // Value is dropped rather than applied.
            if (!_currentBars.ContainsKey(signal.ManyInteractState))
            {
                var tapableBar = _tapableBarPool.Spawn(signal.ManyInteractState, signal.Value);
                _currentBars.Add(signal.ManyInteractState, tapableBar);
            }
        }

        public void OnTapableBarStoped(TapableBarStopedSignal signal)
        {
            if (_currentBars.ContainsKey(signal.ManyInteractState))
            {
                var tapableBar = _currentBars[signal.ManyInteractState];
                // The entry is removed before the bar goes back to the pool, so no later update
                // can reach a bar that has been despawned.
                _currentBars.Remove(signal.ManyInteractState);
                _tapableBarPool.Despawn(tapableBar);
            }
        }

        public void OnTapableBarUpdated(TapableBarUpdatedSignal signal)
        {
            // Updates for a state with no bar, such as one sent before started or after stopped,
            // are ignored.
            if (_currentBars.ContainsKey(signal.ManyInteractState))
                _currentBars[signal.ManyInteractState].SetProgress(signal.Value);
        }
    }
}

namespace Game.UI.TapableBar.Signals
{
    public class TapableBarStartedSignal
    {
        /// <summary>
        /// The state whose bar is affected; it is also the key in the manager's dictionary.
        /// </summary>
        public Entities.Interactable.States.BaseState ManyInteractState;
        /// <summary>
        /// Starting fill fraction for the new bar.
        /// </summary>
        public float Value;
    }

    public class TapableBarStopedSignal
    {
        public Entities.Interactable.States.BaseState ManyInteractState;
    }

    public class TapableBarUpdatedSignal
    {
        public Entities.Interactable.States.BaseState ManyInteractState;
        /// <summary>
        /// New fill fraction for the existing bar.
        /// </summary>
        public float Value;
    }
}
