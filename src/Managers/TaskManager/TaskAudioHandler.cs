/*
 * Plays interface sounds for task creation outcomes. The constructor starts async loads of a click
 * clip and an error clip and subscribes to five task signals on the bus. A successful creation
 * plays the click clip, and all four failure signals share ErrorTask, which plays the error clip.
 * Dispose removes the same five subscriptions.
 */
using System;
using Game.Managers.AudioManager;
using Game.Managers.AudioManager.Interface;
using Game.Managers.TaskManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.Managers.TaskManager
{
    public class TaskAudioHandler : IDisposable
    {
        private readonly SignalBus _signalBus;
        private readonly AudioManager.AudioManager _audioManager;

        /// <summary>
        /// Assigned by the async load callback; it is null until that callback runs.
        /// </summary>
        private AudioClip _createdClip;
        /// <summary>
        /// Also filled by its load callback, so a failure signal that arrives before loading
        /// finishes passes a null clip to Play.
        /// </summary>
        private AudioClip _failedClip;

        public TaskAudioHandler(SignalBus signalBus, AudioManager.AudioManager audioManager, IAudioLoader audioLoader)
        {
            _signalBus = signalBus;
            _audioManager = audioManager;

            audioLoader.LoadAudioClipAsync("Other/ClickTask", clip => _createdClip = clip);
            audioLoader.LoadAudioClipAsync("Other/ErrorTask", clip => _failedClip = clip);

            // The null-conditional calls mean no subscriptions happen when the bus is null, which
            // matches the guarded unsubscribes in Dispose.
            _signalBus?.Subscribe<TaskCreatedSignal>(OnTaskCreated);
            _signalBus?.Subscribe<TaskCreationFailedNotEnoughResourcesSignal>(OnTaskCreationFailedNotEnoughResources);
            _signalBus?.Subscribe<TaskCreationFailedNotEnoughWorkersSignal>(OnTaskCreationFailedNotEnoughWorkers);
            _signalBus?.Subscribe<TaskCreationFailedPathBlockedSignal>(OnTaskCreationFailedPathBlocked);
            _signalBus?.Subscribe<TaskCreationFailedNotEnoughFreeWorkersSignal>(
                OnTaskCreationFailedNotEnoughFreeWorkers);
        }

        public void OnTaskCreated(TaskCreatedSignal signal)
        {
            _audioManager.Play(_createdClip, AudioManager.AudioManager.EPlayMode.Single, -1, false, AudioManager.AudioManager.EMixer.Sound);
        }

        public void OnTaskCreationFailedNotEnoughResources(TaskCreationFailedNotEnoughResourcesSignal signal)
        {
            ErrorTask();
        }

        public void OnTaskCreationFailedNotEnoughWorkers(TaskCreationFailedNotEnoughWorkersSignal signal)
        {
            ErrorTask();
        }


        public void OnTaskCreationFailedPathBlocked(TaskCreationFailedPathBlockedSignal signal)
        {
            ErrorTask();
        }

        public void OnTaskCreationFailedNotEnoughFreeWorkers(TaskCreationFailedNotEnoughFreeWorkersSignal signal)
        {
            ErrorTask();
        }

        /// <summary>
        /// Shared by every failure handler, so the different failure reasons all sound the same.
        /// </summary>
        private void ErrorTask()
        {
            _audioManager.Play(_failedClip, AudioManager.AudioManager.EPlayMode.Single, -1, false, AudioManager.AudioManager.EMixer.Sound);
        }

        public void Dispose()
        {
            // This list must mirror the constructor's subscriptions exactly. A pair left out here
            // stays subscribed after disposal.
            _signalBus?.Unsubscribe<TaskCreatedSignal>(OnTaskCreated);
            _signalBus?.Unsubscribe<TaskCreationFailedNotEnoughResourcesSignal>(OnTaskCreationFailedNotEnoughResources);
            _signalBus?.Unsubscribe<TaskCreationFailedNotEnoughWorkersSignal>(OnTaskCreationFailedNotEnoughWorkers);
            _signalBus?.Unsubscribe<TaskCreationFailedPathBlockedSignal>(OnTaskCreationFailedPathBlocked);
            _signalBus?.Unsubscribe<TaskCreationFailedNotEnoughFreeWorkersSignal>(
                OnTaskCreationFailedNotEnoughFreeWorkers);
        }
    }
}
