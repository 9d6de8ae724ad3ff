/*
 * Turns task-creation failures into short-lived error hints. Each failure signal whose target is a
 * hint provider gets a hint type chosen from the failure, and the hint is fitted to the screen.
 * The hint is then handed to a coroutine run on AsyncManager, which removes that same hint later.
 * Removal waits one second and then for as long as the game is paused, so this handler does not
 * remove a hint while paused. Subscriptions are made in Initialize and undone in Dispose.
 */
using System;
using System.Collections;
using Game.Entities.Enums;
using Game.Managers.AsyncManager;
using Game.Managers.GameManager;
using Game.Managers.ResourceManager;
using Game.Managers.TaskManager;
using Game.Managers.TaskManager.Signals;
using Game.UI.Hint.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.UI.Hint.Handlers
{
    public class TaskCreationFailedHandler : IInitializable, IDisposable
    {
        private readonly AsyncManager _asyncManager;
        private readonly GamePauseManager _gamePauseManager;

        private readonly UIHintManager _hintManager;
        private readonly ResourceManager _resourceManager;
        private readonly SignalBus _signalBus;

        public TaskCreationFailedHandler(AsyncManager asyncManager, SignalBus signalBus, UIHintManager hintManager, ResourceManager resourceManager, GamePauseManager gamePauseManager)
        {
            _asyncManager = asyncManager;
            _signalBus = signalBus;
            _hintManager = hintManager;
            _resourceManager = resourceManager;
            _gamePauseManager = gamePauseManager;
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<TaskCreationFailedNotEnoughResourcesSignal>(OnTaskCreationFailedNotEnoughResources);
            _signalBus?.Unsubscribe<TaskCreationFailedNotEnoughFreeWorkersSignal>(OnTaskCreationFailedNotEnoughFreeWorkers);
            _signalBus?.Unsubscribe<TaskCreationFailedNotEnoughWorkersSignal>(OnTaskCreationFailedNotEnoughWorkers);
            _signalBus?.Unsubscribe<TaskCreationFailedPathBlockedSignal>(OnTaskCreationFailedPathBlockedSignal);
        }

        public void Initialize()
        {
            _signalBus?.Subscribe<TaskCreationFailedNotEnoughResourcesSignal>(OnTaskCreationFailedNotEnoughResources);
            _signalBus?.Subscribe<TaskCreationFailedNotEnoughFreeWorkersSignal>(OnTaskCreationFailedNotEnoughFreeWorkers);
            _signalBus?.Subscribe<TaskCreationFailedNotEnoughWorkersSignal>(OnTaskCreationFailedNotEnoughWorkers);
            _signalBus?.Subscribe<TaskCreationFailedPathBlockedSignal>(OnTaskCreationFailedPathBlockedSignal);
        }

        /// <summary>
        /// Targets that are not hint providers get no hint.
        /// </summary>
        private void OnTaskCreationFailedPathBlockedSignal(TaskCreationFailedPathBlockedSignal signal)
        {
            if (signal.TaskTarget is IHintProvider provider)
            {
                UIHint hint = _hintManager.GetHint(provider, UIHint.UIHintType.ErrorNoPath);
                hint.FitToScreen();
                _asyncManager.StartCoroutine(HideHint(hint, signal.TaskTarget));
            }
        }

        private void OnTaskCreationFailedNotEnoughFreeWorkers(TaskCreationFailedNotEnoughFreeWorkersSignal signal)
        {
            if (signal.TaskTarget is IHintProvider provider)
            {
                // Later checks override earlier ones. The Double variant replaces the default when
                // the target needs more than one worker, and a matching worker type then replaces
                // either. For example, two workers with WorkerType MainHero ends as
                // ErrorNoFreeMainHero, while two workers of an unlisted type ends as
                // ErrorNoFreeWorkersDouble.
                UIHint.UIHintType UIHintType = UIHint.UIHintType.ErrorNoFreeWorkers;
                if (signal.TaskTarget.GetWorkerCount() > 1)
                    UIHintType = UIHint.UIHintType.ErrorNoFreeWorkersDouble;

                if (signal.WorkerType == EWorkerType.Odysseus)
                    UIHintType = UIHint.UIHintType.ErrorNoFreeDinosaurs;
                // MainHero and MainHeroOdysseus both map to the same ErrorNoFreeMainHero hint.
                if (signal.WorkerType == EWorkerType.MainHero)
                    UIHintType = UIHint.UIHintType.ErrorNoFreeMainHero;
                if (signal.WorkerType == EWorkerType.MainHeroOdysseus)
                    UIHintType = UIHint.UIHintType.ErrorNoFreeMainHero;

                UIHint hint = _hintManager.GetHint(provider, UIHintType);
                hint.FitToScreen();
                _asyncManager.StartCoroutine(HideHint(hint, signal.TaskTarget));
            }
        }

        private void OnTaskCreationFailedNotEnoughWorkers(TaskCreationFailedNotEnoughWorkersSignal signal)
        {
            if (signal.TaskTarget is IHintProvider provider)
            {
                // A target needing more than one worker uses ErrorNoFreeWorkersDouble here as
                // well, the same type the free-workers handler uses in its default case.
                UIHint.UIHintType UIHintType = UIHint.UIHintType.ErrorNoWorkers;
                if (signal.TaskTarget.GetWorkerCount() > 1)
                    UIHintType = UIHint.UIHintType.ErrorNoFreeWorkersDouble;
                UIHint hint = _hintManager.GetHint(provider, UIHintType);
                hint.FitToScreen();
                _asyncManager.StartCoroutine(HideHint(hint, signal.TaskTarget));
            }
        }

        private void OnTaskCreationFailedNotEnoughResources(TaskCreationFailedNotEnoughResourcesSignal signal)
        {
            if (signal.TaskTarget is IHintProvider provider)
            {
                UIHint hint = _hintManager.GetHint(provider, UIHint.UIHintType.ErrorNoResources);
                // A negative row lists the resources that the ResourceManager reports as short for
                // the requested stacks, and fitting to the screen happens after the row is added.
                hint.AddRow(new UIRowDefinitionNegative
                {
                    Header = "",
                    Resources = _resourceManager.GetNotEnoughResources(signal.Stacks)
                }).FitToScreen();
                _asyncManager.StartCoroutine(HideHint(hint, signal.TaskTarget));
            }
        }

        private IEnumerator HideHint(ITaskTarget target)
        {
            yield return new WaitForSeconds(1);

            if (target is IHintProvider provider)
                _hintManager.RemoveHint(provider);
        }

        /// <summary>
        /// WaitForSeconds counts scaled time, and then WaitWhile polls IsPaused each frame. The
        /// hint is removed only if the target is a hint provider and the hint reference is not
        /// null, and the hint that was shown is passed along with the provider.
        /// </summary>
        private IEnumerator HideHint(UIHint hint, ITaskTarget target)
        {
            yield return new WaitForSeconds(1);

            yield return new WaitWhile(_gamePauseManager.IsPaused);

            if (target is IHintProvider provider && hint != null)
                _hintManager.RemoveHint(provider, hint);
        }
    }
}
