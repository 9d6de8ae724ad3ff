/*
 * Loads audio clips asynchronously from asset bundles under a fixed content path, adding the .wav
 * extension. Once Dispose has been called, completed loads are dropped instead of reaching the
 * callback.
 */
using System;
using Game.Entities.Enums;
using Game.Managers.AudioManager.Interface;
using Game.Managers.PackManager.Interfaces;
using UnityEngine;

namespace Game.Managers.AudioManager.AudioLoader
{
	public class AudioLoaderBundle : IAudioLoader, IDisposable
	{
		private readonly IBundleProvider _bundleProvider;

		private bool _isDisposed;
		
		private const string _path = "Assets/Audio/Content/";

		public AudioLoaderBundle(IBundleProvider bundleProvider)
		{
			_bundleProvider = bundleProvider;
		}

		public void LoadAudioClipAsync(string clipName, Action<AudioClip> callback)
		{
			_bundleProvider.GetAssetFromBundleAsync<AudioClip>(_path + clipName + ".wav", x =>
			{
				if (_isDisposed)
				{
					return;
				}

				callback.Invoke(x);
			});
		}

		public void LoadResourcesAudioClipAsync(EResourceType resourceType, Action<AudioClip> callback)
		{
			switch (resourceType)
			{
				case EResourceType.Food:
				case EResourceType.Wood:
					// Food resolves to Assets/Audio/Content/ResourcesItem/Food.wav and Wood
					// likewise; every other resource type shares Universal.wav.
					_bundleProvider.GetAssetFromBundleAsync<AudioClip>(string.Format("{0}ResourcesItem/{1}.wav", _path, resourceType), x =>
					{
						if (_isDisposed)
						{
							return;
						}

						callback.Invoke(x);
					});
					break;
				default:
					_bundleProvider.GetAssetFromBundleAsync<AudioClip>(_path + "ResourcesItem/Universal.wav", x =>
					{
						if (_isDisposed)
						{
							return;
						}

						callback.Invoke(x);
					});
					break;
			}
		}

		public void Dispose()
		{
			// Loads already started still finish, but their results are discarded.
			_isDisposed = true;
		}
	}
}
