/*
 * Loads audio clips asynchronously through Unity's Resources folder behind the same loader
 * interface, dropping results that complete after Dispose.
 */
using System;
using Game.Entities.Enums;
using Game.Managers.AudioManager.Interface;
using UnityEngine;

namespace Game.Managers.AudioManager.AudioLoader
{
	public class AudioLoaderResource : IAudioLoader, IDisposable
	{
		private bool _isDisposed;

		public void Dispose()
		{
			_isDisposed = true;
		}
		
		public void LoadAudioClipAsync(string clipName, Action<AudioClip> callback)
		{
			Resources.LoadAsync<AudioClip>(clipName).
				completed +=
				x =>
				{
					if (_isDisposed)
					{
						return;
					}
				
					// The operation is cast back to ResourceRequest to read its asset; a missing
					// asset, or one that is not a clip, reaches the callback as null.
					callback.Invoke((x as ResourceRequest)?.asset as AudioClip);
				};
		}

		public void LoadResourcesAudioClipAsync(EResourceType resourceType, Action<AudioClip> callback)
		{
			switch (resourceType)
			{
				case EResourceType.Food:
				case EResourceType.Wood:
					// Food and Wood load Resources/Food or Resources/Wood; other types share
					// Resources/Universal.
					Resources.LoadAsync<AudioClip>($"Resources/{resourceType}").completed += x =>
					{
						if (_isDisposed)
						{
							return;
						}
				
						callback.Invoke((x as ResourceRequest)?.asset as AudioClip);
					};

					break;
				default:
					Resources.LoadAsync<AudioClip>("Resources/Universal").completed += x => 
					{
						if (_isDisposed)
						{
							return;
						}
				
						callback.Invoke((x as ResourceRequest)?.asset as AudioClip);
					};
					break;
			}
		}
	}
}
