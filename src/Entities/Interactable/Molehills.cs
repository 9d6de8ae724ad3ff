/*
 * A mole that moves between holes. After base initialization, only TapableStates are kept in
 * States; every other state object is switched on and stays on. Each kept state is paired with one
 * of two path waypoints by distance, and only the current state's waypoint is attached. Starting
 * an interaction loads a countdown from the state's InteractionTime; Update finishes the
 * interaction when it runs out. Finishing advances to the next hole, which appears after
 * DelayMoleUnderground seconds. The hammer bonus is ignored and no bonus is available.
 */
using System.Linq;
using DG.Tweening;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.States;
using Game.Helpers;
using Game.Managers.PathFinding;
using UnityEngine;

namespace Game.Entities.Interactable
{
	public class Molehills : StateController, IIgnoreBonusProvider
	{
		public float DelayMoleUnderground = 3f;
		/// <summary>
		/// Slot i is the waypoint paired with States[i].
		/// </summary>
		private readonly WayPoint[] _wayPoints = new WayPoint[2];
		private float _timerInteraction;
		
		public override void OnInteractionStarted()
		{
			// `== false` holds only for a TapableState that is not already interacting, so the
			// timer is not reset in mid-interaction.
			if ((CurrentState as TapableState)?.IsInteractaion() == false)
			{
				base.OnInteractionStarted();
				_timerInteraction = (CurrentState as TapableState)?.BalanceSettings.InteractionTime ?? 0f;
			}
		}

		protected override void Update()
		{
			base.Update();
			if ((CurrentState as TapableState)?.IsInteractaion() == true)
			{
				_timerInteraction -= Time.deltaTime;
				if (_timerInteraction < 0f)
				{
					OnInteractionFinished();
				}
			}
		}
		
		public override void OnInteractionFinished(int multiplier = 1)
		{
			base.OnInteractionFinished(multiplier);
			NextState();
		}

		public override bool IsAvailableBonus()
		{
			return false;
		}

		public override void Initialize()
		{
			base.Initialize();
			// Drops non-tapable states from States but leaves their objects active.
			States = States.Where(x => {
				if (x is TapableState)
				{
					return true;
				}
				x.GetGameObject().SetActive(true);
				return false;
			}).ToArray();

			var wayPoints = _pathGraph.GetWayPoints(gameObject);
			// Both distances are measured from wayPoints[0]; if state 0 is 1 unit away and state 1
			// is 4 units away, waypoint 0 goes with state 0, otherwise the pair is swapped.
			var distanceToLeft = Vector3.Distance(wayPoints[0].transform.position, States[0].GetGameObject().transform.position);
			var distanceToRight = Vector3.Distance(wayPoints[0].transform.position, States[1].GetGameObject().transform.position);
			if (distanceToLeft < distanceToRight)
			{
				_wayPoints[0] = wayPoints[0];
				_wayPoints[1] = wayPoints[1];
			}
			else
			{
				_wayPoints[0] = wayPoints[1];
				_wayPoints[1] = wayPoints[0];
			}
			// Detaches from both waypoints, then attaches only the current state's one.
			_wayPoints.ForEach(DetachFromPath);
			AttachToPath(_wayPoints[_currentState]);
			States.ForEach(x => ((BaseState) x).PathSettings.Attached = false);
			((BaseState) CurrentState).PathSettings.Attached = true;
		}

		public void AttachToPath(WayPoint wayPoint)
		{
			if (wayPoint != null)
			{
				_pathGraph.ToggleGameObjectAttachment(wayPoint, gameObject, true);
			}
		}

		public void DetachFromPath(WayPoint wayPoint)
		{
			if (wayPoint != null)
			{
				_pathGraph.ToggleGameObjectAttachment(wayPoint, gameObject, false);
			}
		}

		public override void NextState()
		{
			DetachFromPath(_wayPoints[_currentState]);
			CurrentState.Exit();
			CurrentState.GetGameObject().SetActive(false);
			// Wraps the index; with two states it runs 0, 1, 0.
			if (_currentState < States.Length - 1)
			{
				_currentState++;
			}
			else
			{
				_currentState = 0;
			}
			NextStateWithDelay();
		}

		private void NextStateWithDelay()
		{
			// During the delay the object is attached to neither waypoint and no state is shown.
			DOTween.Sequence().AppendInterval(DelayMoleUnderground).AppendCallback(() =>
			{
				CurrentState.GetGameObject().SetActive(true);
				CurrentState.Enter();
				AttachToPath(_wayPoints[_currentState]);
			});
		}

		public bool IsIgnoreHammerBonus()
		{
			return true;
		}
	}
}
