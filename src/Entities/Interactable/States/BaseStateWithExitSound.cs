/*
 * A BaseState variant that runs its skeleton's first track as a one-shot clip. The clip restarts
 * from zero on Enter and freezes on Exit together with the finish sound, while Jump always uses
 * the tween hop.
 */
using System;
using DG.Tweening;
using Game.Managers.AudioManager;
using Spine;
using UnityEngine;

namespace Game.Entities.Interactable.States
{
	public class BaseStateWithExitSound : BaseState
	{
		public override void Init()
		{
			base.Init();
			if (this._animator != null)
			{
				this._trackEntry = this._animator.AnimationState.GetCurrent(0);
				if (this._trackEntry != null)
				{
					// The end is shortened once, in Init, on the track entry cached here. Enter
					// and Exit reuse that same entry.
					this._trackEntry.AnimationEnd = this._trackEntry.AnimationEnd - 0.001f;
				}
			}
		}

		public override void Enter()
		{
			base.Enter();
			if (this._trackEntry != null)
			{
				this._trackEntry.TimeScale = 1f;
				this._trackEntry.TrackTime = 0f;
			}
		}

		public override void Exit()
		{
			base.Exit();
			this._audioManager.Play(this.AudioSettings.Finish, AudioManager.EPlayMode.Single, -1f, false, AudioManager.EMixer.Sound, true);
			if (this._trackEntry != null)
			{
				this._trackEntry.TimeScale = 0f;
			}
		}

		public override void Jump()
		{
			// Unlike the base version, this ignores the skeleton and does not complete other
			// transform tweens first.
			if (this._jumpTweenSequence == null || !this._jumpTweenSequence.IsPlaying())
			{
				this._jumpTweenSequence = DOTween.Sequence();
				this._jumpTweenSequence.AppendCallback(delegate
				{
					if (this._isInteractaion)
					{
						this._audioManager.Play(this.AudioSettings.Interaction, AudioManager.EPlayMode.Single, -1f, false, AudioManager.EMixer.Sound, true);
					}
				});
				this._jumpTweenSequence.Append(base.transform.DOMoveY(base.transform.position.y + 0.3f, 0.125f, false));
				this._jumpTweenSequence.Append(base.transform.DOMoveY(base.transform.position.y, 0.125f, false));
			}
		}

		private Spine.TrackEntry _trackEntry;
	}
}
