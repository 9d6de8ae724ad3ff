/*
 * Shows floating resource amounts that rise and fade away from a world position. When a task is
 * created, borrowed resources float up as negative amounts at the task's marker and also fly from
 * the display toward it through the drop manager. DropResources shows positive amounts at a given
 * position. Signal subscription starts in Initialize and ends in Dispose.
 */
namespace Game.Effects.FXFloatingResources
{
    using System.Collections;
    using System.Linq;
    using DG.Tweening;
    using Entities;
    using Entities.Enums;
    using Game.Managers.AsyncManager;
    using Game.Managers.AudioManager;
    using Game.Managers.AudioManager.Interface;
    using Game.Managers.LevelSettingsManager;
    using Game.Managers.TaskManager.Signals;
    using Game.UI.Interfaces;
    using Game.UI.ResourceDisplay;
    using Game.UI.TaskMarker.Interfaces;
    using UnityEngine;
    using Zenject;
    using Task = Game.Managers.TaskManager.Task;

    public class FXFloatingResourcesManager : IInitializable, System.IDisposable
    {
        public enum ESign
        {
            Plus,
            Minus
        }

        private readonly FXFloatingResource.Pool _resourcePool;
        private readonly FXNegativeFloatingResource.Pool _resourceNegativePool;
        private readonly SignalBus _signalBus;
        private readonly AsyncManager _asyncManager;
        private readonly Game.Effects.FXDropResources.FXDropResourcesManager _fxDropResourcesManager;
        private readonly UIResourceDisplay _resourceDisplay;
        private readonly IAudioLoader _audioLoader;
        private readonly LevelSettingsManager _levelSettingsManager;
        private readonly AudioManager _audioManager;

        public FXFloatingResourcesManager(
            FXFloatingResource.Pool resourcePool,
            FXNegativeFloatingResource.Pool resourceNegativePool,
            SignalBus signalBus,
            AsyncManager asyncManager,
            Game.Effects.FXDropResources.FXDropResourcesManager fxDropResourcesManager,
            UIResourceDisplay resourceDisplay,
            AudioManager audioManager,
            IAudioLoader audioLoader,
            LevelSettingsManager levelSettingsManager)
        {
            this._audioManager = audioManager;
            this._audioLoader = audioLoader;
            this._levelSettingsManager = levelSettingsManager;
            this._resourcePool = resourcePool;
            this._resourceNegativePool = resourceNegativePool;
            this._signalBus = signalBus;
            this._asyncManager = asyncManager;
            this._fxDropResourcesManager = fxDropResourcesManager;
            this._resourceDisplay = resourceDisplay;
        }

        // IDisposable

        public void Dispose()
        {
            // Mirrors Initialize; the null-conditional makes a missing SignalBus a no-op here too.
            this._signalBus?.Unsubscribe<TaskCreatedSignal>(this.OnTaskCreated);
        }

        // IInitializable

        public void Initialize()
        {
            this._signalBus?.Subscribe<TaskCreatedSignal>(this.OnTaskCreated);
        }

        private void OnTaskCreated(TaskCreatedSignal signal)
        {
            var borrowedResources = signal.Task.GetBorrowedResources();
            this._asyncManager.StartCoroutine(this.Show(signal.Task, borrowedResources, ESign.Minus));
            // Uses the task marker position when the target provides one, otherwise the target
            // object's transform position, the same rule as Show(Task).
            this._fxDropResourcesManager.SpendResources((signal.Task.GetTarget() as ITaskMarkerPositionProvider)?.GetTaskMarkerPosition() ??
                                                        signal.Task.GetTarget().GetGameObject().transform.position, borrowedResources);
        }

        /// <summary>
        /// isGold is accepted but not read; every call shows positive floats.
        /// </summary>
        public void DropResources(Vector3 position, ResourceStack[] resources, bool isGold = false)
        {
            this._asyncManager.StartCoroutine(this.Show(position, resources, ESign.Plus));
        }

        public IEnumerator Show(Task task, ResourceStack[] borrowedResources, ESign sign)
        {
            var position = (task.GetTarget() as ITaskMarkerPositionProvider)?.GetTaskMarkerPosition() ?? task.GetTarget().GetGameObject().transform.position;
            // Yielding the inner enumerator makes Unity run it to completion inside this
            // coroutine.
            yield return this.Show(position, borrowedResources, sign);
        }

        public IEnumerator Show(Vector3 position, ResourceStack[] borrowedResources, ESign sign)
        {
            // Walks the array backwards, so the last resource appears first and rises highest.
            // With three resources, index 2 rises 4 units, index 1 rises 3, and index 0 rises 2,
            // which keeps the floats from overlapping.
            for (int i = (borrowedResources.Length - 1); i >= 0; i--)
            {
                var borrowedResource = borrowedResources[i];
                if (this._levelSettingsManager.GetLevelSettings()?.VisibleResourceTypes.Contains(borrowedResource.ResourceType) == true)
                {
                    // Positive floats snap to scale 1 and rise over 1 s; negative floats rise over
                    // 2 s with no scale reset.
                    if (sign == ESign.Plus)
                    {
                        AudioClip clip = null;
                        this._audioLoader.LoadResourcesAudioClipAsync(borrowedResource.ResourceType, x => { clip = x; });
                        var floating = this._resourcePool.Spawn(position, borrowedResource);
                        DOTween
                            .Sequence()
                            .Append(floating.transform.DOScale(Vector3.one, 0f))
                            .Append(floating.transform.DOMoveY(floating.transform.position.y + (i + 1) * 1f + 1f, 1f))
                            .OnComplete(() =>
                            {
                                this._resourcePool.Despawn(floating);
                            });
                    }
                    else
                    {
                        var floating = this._resourceNegativePool.Spawn(position, borrowedResource);
                        floating.transform.DOMoveY(floating.transform.position.y + (i + 1) * 1f + 1f, 2f).OnComplete(() =>
                        {
                            this._resourceNegativePool.Despawn(floating);
                        });
                    }

                    // The 0.2 s gap follows only visible resources, so a hidden type adds no
                    // delay.
                    yield return new WaitForSeconds(0.2f);
                }
            }
        }
    }
}
