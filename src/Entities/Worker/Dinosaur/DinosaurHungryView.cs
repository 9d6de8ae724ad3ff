/*
 * Worker view that also tracks whether the dinosaur is hungry. At Start it gathers every other
 * interactable target whose balance settings name the same worker type. Each
 * InteractableDestroyedSignal removes the destroyed target, and when the list empties the dinosaur
 * is fed. Feed and Hungry flip the flag and show the view only when fed, and Hungry also fires a
 * hammer bonus update while targets remain.
 */
using UnityEngine;

using Zenject;
using Game.Entities.Interactable.Signals;

using DG.Tweening;
using System.Collections.Generic;
using Spine.Unity;
using Game.Entities.Worker.Interfaces;
using System;
using Game.Entities.Worker.Signals;
using Game.UI.Windows.TutorialWindow.Signals;
using Game.Entities.Interactable;
using Game.Entities.Interactable.Interfaces;
using Game.UI.Windows;
using Game.Managers.InteractableManager.Signals;
using Game.Managers.BonusManager.Signals;
using Game.Managers.BonusManager.Interfaces;

namespace Game.Entities.Worker.Dinosaur
{
    public class DinosaurHungryView : WorkerView, IHungryProvider
    {
        [Inject] SignalBus _signalBus;
        [Inject] WorkerFacade _workerFacade;
        [Inject] Managers.InteractableManager.InteractableManager _interactableManager;

        private bool _isHungry = true;

        private readonly List<IInteractableTarget> _interactableTargets = new List<IInteractableTarget>();

        public override void Initialize() {
            base.Initialize();
            _signalBus?.Subscribe<InteractableDestroyedSignal>(OnInteractableDestroyed);
        }

        protected override void Start() {
            base.Start();

            // Targets without balance settings compare as not matching and are skipped; the
            // MonoBehaviour cast requires every target here to be a MonoBehaviour.
            foreach (var interactableTarget in _interactableManager.GetInteractableTargets()) {
                var balanceSettings = (interactableTarget as IBalanceSettingsProvider)?.GetBalanceSettings();
                var isSameWorkerType = balanceSettings?.WorkerType == _workerFacade.WorkerType;
                var isNotSelf = (MonoBehaviour)interactableTarget != this;
                if (isSameWorkerType && isNotSelf) {
                    _interactableTargets.Add(interactableTarget);
                }
            }
        }

        protected override void SetHorizontalScale(float i) {
            // Negates the scale before passing it on, so 1 reaches the base as -1, mirroring
            // whatever facing the base applies.
            base.SetHorizontalScale(i * -1);
        }

        public bool IsHungry() {
            return _isHungry;
        }

        public void Feed() {
            _isHungry = false;
            SetVisibility(!_isHungry);
        }

        public void Hungry() {
            _isHungry = true;
            SetVisibility(!_isHungry);
            if (!IsAllFeed()) {
                _signalBus?.Fire<UpdateBonusSignal>(new UpdateBonusSignal() { BonusType = BonusType.MultifunctionalHammer });
            }
        }

        public bool IsAllFeed() {
            // True once every collected target has been destroyed, or when none matched at Start.
            return _interactableTargets.Count == 0;
        }

        private void OnInteractableDestroyed(InteractableDestroyedSignal signal) {
            if (_interactableTargets.Contains(signal.InteractableTarget)) {
                _interactableTargets.Remove(signal.InteractableTarget);
                // Feed runs only on the removal that empties the list, not for destroyed targets
                // that were never collected.
                if (_interactableTargets.Count == 0) {
                    Feed();
                }
            }
        }

        protected override void OnDestroy() {
            _signalBus?.Unsubscribe<InteractableDestroyedSignal>(OnInteractableDestroyed);
            base.OnDestroy();
        }
    }
}
