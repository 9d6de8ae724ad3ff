/*
 * Loads two goal sound clips through the injected loader and plays them when goal progress is
 * reported. Zenject calls `Consrtuct` first to supply the audio manager and loader. `Initialize`
 * then starts both loads. `GoalManager` calls `GoalUpdated` and `GoalCompleted`, each of which
 * plays one clip in single mode.
 */
using Game.Managers.AudioManager;
using Game.Managers.AudioManager.Interface;
using UnityEngine;
using Zenject;

namespace Game.Managers.GoalManager
{
    public class GoalAudioHandler : IInitializable
    {
        private AudioClip _updatedAudioClip;
        private AudioClip _completedAudioClip;
        private AudioManager.AudioManager _audioManager;
        private IAudioLoader _audioLoaderResource;

        [Inject]
        public void Consrtuct(
            AudioManager.AudioManager audioManager,
            IAudioLoader audioLoaderResource
            )
        {
            _audioManager = audioManager;
            _audioLoaderResource = audioLoaderResource;
        }

        public void Initialize()
        {
             // Each clip field stays null until the loader invokes its callback, so a play call
             // made before then passes a null clip.
             _audioLoaderResource?.LoadAudioClipAsync("Goal/Updated", (x) => _updatedAudioClip = x);
             _audioLoaderResource?.LoadAudioClipAsync("Goal/Completed", (x) => _completedAudioClip = x);
        }

        public void GoalUpdated()
        {
            _audioManager?.Play(_updatedAudioClip, AudioManager.AudioManager.EPlayMode.Single);
        }
        
        public void GoalCompleted()
        {
            _audioManager?.Play(_completedAudioClip, AudioManager.AudioManager.EPlayMode.Single);
        }
    }
}
