/*
 * Plays spell sound effects in answer to spell signals. At construction it requests one clip per
 * ESpellAudioClips value, named with a "Spells/" prefix, and stores each as its load completes. It
 * then subscribes to spell start and ready signals and maps each started spell type to its click
 * clip. A clip that has not finished loading is skipped, not played late.
 */
using System;
using System.Collections.Generic;
using Game.Managers.AudioManager.Interface;
using Game.Managers.SpellManager;
using Game.Managers.SpellManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.Managers.AudioManager.Handlers
{
	public class SpellAudioHandler : IDisposable
	{
		private readonly IAudioLoader _audioLoader;
		private readonly AudioManager _audioManager;
		private readonly SignalBus _signalBus;

		private readonly Dictionary<ESpellAudioClips, AudioClip> _spellClips =
			new Dictionary<ESpellAudioClips, AudioClip>();

		public SpellAudioHandler(SignalBus signalBus, AudioManager audioManager, IAudioLoader audioLoader)
		{
			_signalBus = signalBus;
			_audioManager = audioManager;
			_audioLoader = audioLoader;

			LoadUIAudioClips();

			_signalBus.Subscribe<SpellStartedSignal>(OnSpellStarted);
			_signalBus.Subscribe<SpellReadySignal>(OnSpellReady);
		}

		public void Dispose()
		{
			_signalBus.Unsubscribe<SpellStartedSignal>(OnSpellStarted);
			_signalBus.Unsubscribe<SpellReadySignal>(OnSpellReady);
		}

		private void LoadUIAudioClips()
		{
			ESpellAudioClips[] clips = (ESpellAudioClips[])Enum.GetValues(typeof(ESpellAudioClips));

			for (int i = 0; i < clips.Length; i++)
			{
				// Copied into a local so each load callback captures its own value rather than the
				// shared loop variable.
				ESpellAudioClips clip = clips[i];

				_audioLoader.LoadAudioClipAsync("Spells/" + clip.ToString(), audioClip =>
				{
					_spellClips.Add(clip, audioClip);
				});
			}
		}

		/// <summary>
		/// Spell types without a case here play nothing.
		/// </summary>
		public void OnSpellStarted(SpellStartedSignal signal)
		{
			switch (signal.SpellType)
			{
				case ESpellType.Acceleration:
					OnSpellAudioPlay(ESpellAudioClips.AccelerationClick);

					break;
				case ESpellType.AdditionalResources:
					OnSpellAudioPlay(ESpellAudioClips.AdditionalResourcesClick);

					break;
				case ESpellType.AdditionalWorker:
					OnSpellAudioPlay(ESpellAudioClips.AdditionalWorkerClick);

					break;
				case ESpellType.BonusResources:
					OnSpellAudioPlay(ESpellAudioClips.BonusResourcesClick);

					break;
			}
		}

		public void OnSpellReady()
		{
			OnSpellAudioPlay(ESpellAudioClips.SpellReady);
		}

		/// <summary>
		/// Looks the clip up instead of indexing, since loads complete asynchronously and may not
		/// have arrived yet.
		/// </summary>
		private void OnSpellAudioPlay(ESpellAudioClips clip)
		{
			if (_spellClips.ContainsKey(clip))
			{
				_audioManager.Play(_spellClips[clip], AudioManager.EPlayMode.Single, -1f, false, AudioManager.EMixer.Sound, true);
			}
		}
	}
}
