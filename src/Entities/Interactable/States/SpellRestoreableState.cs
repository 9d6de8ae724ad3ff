/*
 * Grants spell points when an interaction finishes, then continues with the normal restore cycle.
 * The amount is the SpellPoint entry of the balance Give list, or 0 when the settings, the list or
 * the entry are missing. The configured finish effect plays at the effect position. Boosters are
 * ignored, so acceleration never changes this object's restore speed.
 */
using System;
using System.Linq;
using DG.Tweening;
using Game.Effects;
using Game.Entities.Enums;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Settings;
using Game.Helpers;
using Game.Managers.AudioManager;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BonusManager.Signals;
using Game.Managers.BoosterManager;
using Game.Managers.BoosterManager.Interfaces;
using Game.Managers.SpellManager;
using Game.UI.Interfaces;
using Game.UI.RestoreableBar.Signals;
using UnityEngine;
using Zenject;
using ModestTree;

#pragma warning disable 0108

namespace Game.Entities.Interactable.States
{
	public class SpellRestoreableState : RestoreableState
	{
		public override void OnInteractionFinished(int multiplier = 1)
		{
			var count = GetBalanceSettings()?.Give?
				.FirstOrDefault(x => x.ResourceType.Equals(EResourceType.SpellPoint))?.ResourceCount ?? 0;

			_signalBus.Fire<IncreaseSpellPointSignal>(new IncreaseSpellPointSignal()
			{
				Point = count
			});

			if (FXSettings.OnFinished != null)
			{
				_fxPlayer.Play(FXSettings.OnFinished, new Effects.FXPlayer.VectorPositionProvider(GetFXPosition()));
			}

			// The base call asserts Ready and switches to Restore, so the points are granted
			// before that check runs.
			base.OnInteractionFinished(multiplier);
		}

		/// <summary>
		/// Left empty so that the base handling, including Acceleration, is skipped.
		/// </summary>
		public override void AppliedBooster(BoosterType boosterType, params object[] args)
		{

		}
	}
}
