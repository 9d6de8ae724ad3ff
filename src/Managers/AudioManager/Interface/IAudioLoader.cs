/*
 * Loads an audio clip asynchronously, by clip name or by EResourceType, and delivers the AudioClip
 * through a callback.
 */
using System;
using Game.Entities.Enums;
using UnityEngine;

namespace Game.Managers.AudioManager.Interface {
    public interface IAudioLoader {
        void LoadAudioClipAsync(string clipName, Action<AudioClip> callback);

        void LoadResourcesAudioClipAsync(EResourceType resourceType, Action<AudioClip> callback);
    }
}
