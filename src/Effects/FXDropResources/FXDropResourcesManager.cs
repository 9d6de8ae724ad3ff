/*
 * Animates resource icons flying between a world position and their slot in the resource display,
 * using pooled droppables and DOTween sequences. DropResources and SpendResources start a
 * coroutine that spawns droppables one after another with a short stagger. Each droppable's
 * sequence is kept in a shared dictionary until it completes, then it is removed and despawned.
 * That dictionary lets the pause signal handler freeze or resume every running flight at once.
 */
namespace Game.Effects.FXDropResources
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using DG.Tweening;
    using Entities;
    using Entities.Enums;
    using Game.Helpers;
    using Game.Managers.AsyncManager;
    using Game.Managers.AudioManager;
    using Game.Managers.AudioManager.Interface;
    using Game.Managers.GameManager.Signals;
    using Game.Managers.LevelSettingsManager;
    using Game.UI.ResourceDisplay;
    using Game.UI.Windows;
    using Game.UI.Windows.TutorialWindow;
    using UnityEngine;
    using Zenject;

    public class FXDropResourcesManager : System.IDisposable
    {
        private readonly AsyncManager _asyncManager;
        private readonly UIResourceDisplay _resourceDisplay;
        private readonly FXDroppableResource.Pool _resourcePool;
        private readonly IAudioLoader _audioLoader;
        private readonly AudioManager _audioManager;
        private readonly SignalBus _signalBus;
        private readonly WindowManager _windowManager;
        private readonly LevelSettingsManager _levelSettingsManager;

        /// <summary>
        /// Holds only the most recently started coroutine, so Dispose stops that one; earlier
        /// coroutines run to their end.
        /// </summary>
        private Coroutine _coroutine;

        /// <summary>
        /// Maps each live droppable to its sequence. The entry is added at spawn and removed in
        /// OnComplete just before despawn, so a reused pooled instance never collides with a stale
        /// key on Add.
        /// </summary>
        private readonly Dictionary<FXDroppableResource, Sequence> _dictionaryFXDroppableResource =
            new Dictionary<FXDroppableResource, Sequence>();

        public FXDropResourcesManager(
            FXDroppableResource.Pool resourcePool,
            AsyncManager asyncManager,
            UIResourceDisplay resourceDisplay,
            AudioManager audioManager,
            IAudioLoader audioLoader,
            SignalBus signalBus,
            WindowManager windowManager,
            LevelSettingsManager levelSettingsManager)
        {
            this._audioLoader = audioLoader;
            this._audioManager = audioManager;
            this._resourcePool = resourcePool;
            this._asyncManager = asyncManager;
            this._resourceDisplay = resourceDisplay;
            this._signalBus = signalBus;
            this._windowManager = windowManager;
            this._levelSettingsManager = levelSettingsManager;

            // The null-conditional makes a missing SignalBus skip subscription rather than throw;
            // Dispose unsubscribes the same way.
            this._signalBus?.Subscribe<GamePauseChangedSignal>(this.OnGamePauseChanged);
        }

        /// <summary>
        /// isGold chooses between the Golden variant (ShowGold) and the Mixed variant (Show); both
        /// fly from position to the resource's display icon.
        /// </summary>
        public void DropResources(Vector3 position, ResourceStack[] resources, bool isGold = false)
        {
            if (!isGold)
            {
                this._coroutine = this._asyncManager.StartCoroutine(this.Show(position, resources));
            }
            else
            {
                this._coroutine = this._asyncManager.StartCoroutine(this.ShowGold(position, resources));
            }
        }

        /// <summary>
        /// The reverse of DropResources: icons start at the display slot and fly to position.
        /// </summary>
        public void SpendResources(Vector3 position, ResourceStack[] resources)
        {
            this._coroutine = this._asyncManager.StartCoroutine(this.Spend(position, resources));
        }

        // Actions

        private IEnumerator ShowGold(Vector3 position, ResourceStack[] resources)
        {
            // Resource types not listed in the current level's visible types are skipped entirely,
            // with no droppables and no sound.
            foreach (var resource in resources)
            {
                // The comparison with true treats missing level settings as not visible, so
                // nothing is shown.
                if (this._levelSettingsManager.GetLevelSettings()?.VisibleResourceTypes.Contains(resource.ResourceType) == true)
                {
                    // sound is shared by all droppables of this resource, so the clip plays once
                    // per resource and not once per icon.
                    var sound = false;
                    AudioClip clip = null;
                    // The clip arrives through a callback; if loading hasn't finished when the
                    // 0.06 s callback fires, clip is still null when passed to Play.
                    this._audioLoader.LoadResourcesAudioClipAsync(resource.ResourceType, x => { clip = x; });

                    // Coins and wood fly as a burst of seven icons; each other type flies as a
                    // single icon.
                    var count = resource.ResourceType == EResourceType.Coin ||
                                resource.ResourceType == EResourceType.Wood
                            ? 7
                            : 1;

                    for (var i = 0; i < count; i++)
                    {
                        var iconPosition = this._resourceDisplay.GetResourceIconPosition(resource.ResourceType);
                        var droppable = this._resourcePool.Spawn(position, resource, FXDroppableResource.EType.Golden);
                        var sequence = DOTween.Sequence();
                        this._dictionaryFXDroppableResource.Add(droppable, sequence);
                        // Timeline: the zero-length scale snaps the icon to 1.5, the path runs
                        // from 0 to 0.5 s, rotation runs from 0 to 0.4 s alongside it, and the
                        // sound callback fires at 0.06 s.
                        sequence
                            .Append(droppable.transform.DOScale(Vector3.one * 1.5f, 0f))
                            .Append(droppable.transform.DOPath(new[]
                                                               {
                                                                   (new Vector3(iconPosition.y, position.x) + (position + iconPosition) * 0.5f) * 0.55f +
                                                                   Random.insideUnitSphere,
                                                                   iconPosition
                                                               },
                                                               0.5f,
                                                               PathType.CatmullRom))
                            .Insert(0f, droppable.transform.DORotate(Vector3.forward * (i % 2 != 0 ? Random.Range(30f, 360f) : 0f), 0.4f))
                            .InsertCallback(0.06f,
                                            () =>
                                            {
                                                if (!sound)
                                                {
                                                    sound = true;
                                                    this._audioManager.Play(clip);
                                                }
                                            })
                            .OnComplete(() =>
                            {
                                this._dictionaryFXDroppableResource.Remove(droppable);
                                this._resourcePool.Despawn(droppable);
                            });
                        // Staggers spawns by 0.05 s, so a seven-icon burst is released over about
                        // 0.35 s.
                        yield return new WaitForSeconds(0.05f);
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as ShowGold, but it spawns the Mixed variant and builds the curve's control
        /// point from iconPosition.x and position.y.
        /// </summary>
        private IEnumerator Show(Vector3 position, ResourceStack[] resources)
        {
            foreach (var resource in resources)
            {
                if (this._levelSettingsManager.GetLevelSettings()?.VisibleResourceTypes.Contains(resource.ResourceType) == true)
                {
                    var sound = false;
                    AudioClip clip = null;
                    this._audioLoader.LoadResourcesAudioClipAsync(resource.ResourceType, x => { clip = x; });
                    var count = resource.ResourceType == EResourceType.Coin ||
                                resource.ResourceType == EResourceType.Wood
                            ? 7
                            : 1;

                    for (var i = 0; i < count; i++)
                    {
                        var iconPosition = this._resourceDisplay.GetResourceIconPosition(resource.ResourceType);
                        var droppable = this._resourcePool.Spawn(position, resource, FXDroppableResource.EType.Mixed);
                        var sequence = DOTween.Sequence();
                        this._dictionaryFXDroppableResource.Add(droppable, sequence);
                        sequence
                            .Append(droppable.transform.DOScale(Vector3.one * 1.5f, 0f))
                            .Append(droppable.transform.DOPath(new[]
                                                               {
                                                                   (new Vector3(iconPosition.x, position.y) + (position + iconPosition) * 0.5f) * 0.55f +
                                                                   Random.insideUnitSphere,
                                                                   iconPosition
                                                               },
                                                               0.5f,
                                                               PathType.CatmullRom))
                            .Insert(0f, droppable.transform.DORotate(Vector3.forward * (i % 2 != 0 ? Random.Range(30f, 360f) : 0f), 0.4f))
                            .InsertCallback(0.06f,
                                            () =>
                                            {
                                                if (!sound)
                                                {
                                                    sound = true;
                                                    this._audioManager.Play(clip);
                                                }
                                            })
                            .OnComplete(() =>
                            {
                                this._dictionaryFXDroppableResource.Remove(droppable);
                                this._resourcePool.Despawn(droppable);
                            });
                        yield return new WaitForSeconds(0.05f);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the drop coroutines, this applies no visible-type filter, spawns at the icon and
        /// ends at position, uses six icons for coins and wood, scales the control point by 0.5 and
        /// rotates every icon to a fixed 30 degrees.
        /// </summary>
        private IEnumerator Spend(Vector3 position, ResourceStack[] resources)
        {
            foreach (var resource in resources)
            {
                var sound = false;
                AudioClip clip = null;
                this._audioLoader.LoadResourcesAudioClipAsync(resource.ResourceType, x => { clip = x; });
                var count = resource.ResourceType == EResourceType.Coin ||
                            resource.ResourceType == EResourceType.Wood
                        ? 6
                        : 1;

                for (var i = 0; i < count; i++)
                {
                    var iconPosition = this._resourceDisplay.GetResourceIconPosition(resource.ResourceType);
                    var droppable = this._resourcePool.Spawn(iconPosition, resource, FXDroppableResource.EType.Simple);
                    var sequence = DOTween.Sequence();
                    this._dictionaryFXDroppableResource.Add(droppable, sequence);
                    sequence
                        .Append(droppable.transform.DOScale(Vector3.one * 1.5f, 0f))
                        .Append(droppable.transform.DOPath(new[]
                                                           {
                                                               (new Vector3(iconPosition.x, position.y) + (position + iconPosition) * 0.5f) * 0.5f +
                                                               Random.insideUnitSphere,
                                                               position
                                                           },
                                                           0.5f,
                                                           PathType.CatmullRom))
                        .Insert(0f, droppable.transform.DORotate(Vector3.forward * 30, 0.4f))
                        .InsertCallback(0.06f,
                                        () =>
                                        {
                                            if (!sound)
                                            {
                                                sound = true;
                                                this._audioManager.Play(clip);
                                            }
                                        })
                        .OnComplete(() =>
                        {
                            this._dictionaryFXDroppableResource.Remove(droppable);
                            this._resourcePool.Despawn(droppable);
                        });
                    yield return new WaitForSeconds(0.05f);
                }
            }
        }

        /// <summary>
        /// Pauses every live sequence when the game pauses, unless the tutorial window is showing.
        /// Every other case resumes them, including a pause signal that arrives while the tutorial
        /// is open.
        /// </summary>
        public void OnGamePauseChanged(GamePauseChangedSignal signal)
        {
            if (signal.Flag && !this._windowManager.GetWindow<TutorialWindow>().IsShowing())
            {
                this._dictionaryFXDroppableResource.Values.ForEach(x => { x.Pause(); });
            }
            else
            {
                this._dictionaryFXDroppableResource.Values.ForEach(x => { x.Play(); });
            }
        }

        public void Dispose()
        {
            // Both checks are needed: no drop may ever have started a coroutine, and the manager
            // may be missing.
            if (this._coroutine != null && this._asyncManager != null)
            {
                this._asyncManager.StopCoroutine(this._coroutine);
            }

            this._signalBus?.Unsubscribe<GamePauseChangedSignal>(this.OnGamePauseChanged);
        }
    }
}
