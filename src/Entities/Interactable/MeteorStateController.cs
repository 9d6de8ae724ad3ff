/*
 * A meteor whose state object starts hidden and detached from the path. While it is not falling,
 * each Update starts the Falling coroutine once its waypoint has no connected objects. Trigger
 * meteors also need Trigger to be null or its current state to be detached. Falling snaps the
 * meteor above its start point, shows it, flies it back, reattaches it to the path and advances
 * the state. After that, Update only advances again when a ManyTapState reports completion.
 */
using System.Collections;
using DG.Tweening;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.States;
using UnityEngine;

namespace Game.Entities.Interactable
{
	public class MeteorStateController : ForwardStateController
	{
		/// <summary>
		/// Seconds the DOPath flight from the spawn point back to _startPos takes.
		/// </summary>
		public float TimeFalling = 1.5f;
		public bool IsTrigger;
		public float DelayFalling;
		public StateController Trigger;
		
		/// <summary>
		/// Position recorded in Initialize; it is both the landing point and the base of the spawn
		/// offset.
		/// </summary>
		private Vector3 _startPos;
		/// <summary>
		/// Set at the start of Falling, so Update never starts a second coroutine.
		/// </summary>
		private bool _falling;

		public override void Initialize()
		{
			base.Initialize();
			CurrentState.GetGameObject().SetActive(false);
			DetachFromPath();
			_startPos = transform.position;
		}

		protected override void Update()
		{
			base.Update();
			if (_falling)
			{
				if ((CurrentState as ManyTapState)?.IsCompleted() == true)
				{
					NextState();
				}
				return;
			}

			if (IsTrigger)
			{
				if (_wayPoint.ConnectedGameObjects.Length == 0)
				{
					// The `== false` test passes only when Trigger's current state is a BaseState
					// whose path settings are detached; a non-BaseState gives null and fails.
					if (Trigger == null || (Trigger.GetCurrentState() as BaseState)?.PathSettings.Attached == false)
					{
						StartCoroutine(Falling());
					}
				}
			}
			else
			{
				if (_wayPoint.ConnectedGameObjects.Length == 0)
				{
					    StartCoroutine(Falling());
				}
			}
		}

		private IEnumerator Falling()
		{
			_falling = true;
			// Trigger meteors fall at once; others wait DelayFalling seconds.
			yield return new WaitForSeconds(IsTrigger ? 0f : DelayFalling);
			var sequence = DOTween.Sequence()
				.Append(
					DOTween.Sequence()
						.Append(transform.DOMove(_startPos + Vector3.up * 15 + Vector3.right * (5 + UnityEngine.Random.Range(-2, 2)),
							0f, false))
						.AppendCallback(() => { CurrentState.GetGameObject().SetActive(true); })
						.Append(transform.DOPath(new[] {_startPos}, TimeFalling, PathType.CatmullRom, PathMode.Ignore))
						.AppendCallback(AttachToPath))
				.AppendCallback(NextState);
			// The coroutine ends only once the whole sequence has stopped playing.
			yield return new WaitWhile(() => sequence.IsPlaying());
		}
	}
}
