/*
 * Drives a building that cycles through its states and moves its path connection between two
 * waypoints. Initialize pairs each state with its nearest waypoint, hands each state the next
 * state's position and attaches only the current state's waypoint. Starting an interaction
 * attaches the next waypoint at once and detaches the current one after half the interaction time.
 * Finishing it advances the state, wrapping to the first.
 */
using DG.Tweening;
using Game.Entities.Interactable.States;
using Game.Helpers;
using Game.Managers.PathFinding;
using UnityEngine;

namespace Game.Entities.Interactable
{
    public class SwitchingBuilding : StateController
    {
        /// <summary>
        /// Index i holds the waypoint paired with state i. Because _currentState indexes it
        /// directly, only state indices 0 and 1 have a waypoint.
        /// </summary>
        private readonly WayPoint[] _wayPoints = new WayPoint[2];

        public override void OnInteractionStarted()
        {
            base.OnInteractionStarted();

            SwitchAttachPoint();
            (CurrentState as SwitchableState)?.Moving();
        }

        public override void OnInteractionFinished(int multiplier = 1)
        {
            base.OnInteractionFinished(multiplier);
            
            NextState();
        }

        public override void Initialize()
        {
            base.Initialize();

            var wayPoints = _pathGraph.GetWayPoints(gameObject);

            // Whichever of states 0 and 1 lies nearer waypoint 0 receives it. For example,
            // distances 2 and 5 keep the order, and 5 and 2 swap it. At least two waypoints and
            // two states are assumed.
            var distance1 = Vector3.Distance(wayPoints[0].transform.position, States[0].GetGameObject().transform.position);
            var distance2 = Vector3.Distance(wayPoints[0].transform.position, States[1].GetGameObject().transform.position);

            if (distance1 < distance2)
            {
                _wayPoints[0] = wayPoints[0];
                _wayPoints[1] = wayPoints[1];
            }
            else
            {
                _wayPoints[0] = wayPoints[1];
                _wayPoints[1] = wayPoints[0];
            }
            
            int count = 0;
            // count follows the visited index, so each state stores the next state's position and
            // the last wraps to the first: with three states, 0 gets 1, 1 gets 2 and 2 gets 0.
            States.ForEach(x => 
            {
                ((SwitchableState) x).NextStatePosition = States[(count == States.Length - 1 ? 0 : count + 1)].GetGameObject().transform.position;
                count++;
            });

            // Both waypoints are detached before one is attached, so the building starts linked at
            // exactly one end.
            _wayPoints.ForEach(DetachFromPath);
           
            AttachToPath(_wayPoints[_currentState]);
            
            States.ForEach(x => ((BaseState) x).PathSettings.Attached = false);
            ((BaseState) CurrentState).PathSettings.Attached = true;
        }
        
        public WayPoint[] GetAttachWayPoints()
        {
            return _wayPoints;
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

        private void SwitchAttachPoint()
        {
            // The delay is half the current state's InteractionTime, or zero when that state is
            // not a SwitchableState. For example, 2 seconds gives 1, and during that time both
            // waypoints stay attached. The callback reads the state index when it runs.
            DOTween.Sequence().AppendInterval((CurrentState as SwitchableState)?.BalanceSettings.InteractionTime / 2 ?? 0)
                .AppendCallback(delegate
                {
                    DetachFromPath(_wayPoints[_currentState]);
                    (CurrentState as SwitchableState)?.Detach();
                });
            
            var nextStateIndex = _currentState < States.Length - 1 ? _currentState + 1 : 0;
            (States[nextStateIndex] as SwitchableState)?.Attach();
            AttachToPath(_wayPoints[nextStateIndex]);
        }

        public override void NextState()
        {
            CurrentState.Exit();
            CurrentState.GetGameObject().SetActive(false);
            if (_currentState < States.Length - 1)
            {
                _currentState++;
            }
            else
            {
                _currentState = 0;
            }

            CurrentState.GetGameObject().SetActive(true);
            CurrentState.Enter();
        }
    }
}
