/*
 * Spawns a moving unit each time the inherited tap-provider cycle drops resources, except on the
 * first drop, and sends that unit along the path graph toward a waypoint. Ticking is paused while
 * a tap interaction is in progress. Starting an interaction fires a stop signal for this provider,
 * and cancelling one restarts it. Boosters have no effect here.
 */
using Game.Effects.FXPlayer;
using Game.Entities.Interactable.Interfaces;
using Game.Managers.AudioManager;
using Game.Managers.BoosterManager.Interfaces;
using Game.Managers.PathFinding;
using Game.UI.RoundBar.Signals;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable.States
{
    public class EnemySpawnState : ResourceTapProviderState
    {
        [Inject] private PathGraph _pathGraph;

        /// <summary>
        /// True until the first DropResources call. That call is swallowed, so no unit appears for
        /// it, and HandSpawnState inherits the same behaviour through base.DropResources.
        /// </summary>
        protected bool _ignoreFirstDrop = true;

        protected override void DropResources()
        {
            if (_ignoreFirstDrop)
            {
                _ignoreFirstDrop = false;
                return;
            }
            _audioManager.Play(AudioSettings.Special1, AudioManager.EPlayMode.Single, -1, false, AudioManager.EMixer.Sound);
            // The prefab is created through the DI container so its injected fields are filled in.
            // It is then detached from any parent and given unit scale.
            GameObject go = _container.InstantiatePrefab(ResourceDropSettings.ResourcePrefab, GetStartResourceDropSettings(), Quaternion.identity, null);
            go.transform.parent = null;
            go.transform.localScale = Vector3.one;

            _resource = go.GetComponent<ISpawnProvider>();

            IMovementProvider movementProvider = go.GetComponent<IMovementProvider>();
            // The target is the graph waypoint looked up for the end drop position. A prefab
            // without a movement component stays where it was spawned.
            movementProvider?.GoToPoint(_pathGraph.GetWayPoint(GetEndResourceDropSettings()));

            _isResourceDrop = true;
        }

        public override void Tick()
        {
            if (!_isInteractaion)
            {
                base.Tick();
            }
        }

        public override void AppliedBooster(BoosterType boosterType, params object[] args) { }

        public override void OnInteractionStarted()
        {
            base.OnInteractionStarted();
            _signalBus.Fire(new RestoreableTapStopSignal { ResourceTapProviderState = this });
        }

        public override void OnInteractionCancelled()
        {
            base.OnInteractionCancelled();
            RestartProvider();
        }
    }
}
