/*
 * Turns a map object into a teleporter on the path graph. At injection it detaches its own
 * waypoints and finds which neighbour of each waypoint lies on paths between them. It then gives
 * the nearest TeleportState a TeleporterPart built from that neighbour, the waypoint and its other
 * neighbour. Each call to Teleported moves a facade through outer, enter and inner stages, hiding
 * it and setting its teleport multiplier while it is inside. A PathChangedSignal handler checks
 * that every pair of its waypoints is still connected and enters or exits all states. Construct
 * must run before Initialize, because the subscription uses the bus that Construct stores.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Entities.Interactable;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Teleporter.States;
using Game.Helpers;
using Game.Managers.PathFinding;
using Game.Managers.PathFinding.Interfaces;
using Game.Managers.PathFinding.Signals;
using Game.Systems.AISystem.Interfaces;
using ModestTree;
using UnityEngine;
using Zenject;
using ITeleport = Game.Managers.PathFinding.Interfaces.ITeleport;

namespace Game.Entities.Teleporter
{
    public class TeleporterMapEntity : MapEntity, IPathController, ITeleport, IBounds
    {
        /// <summary>
        /// Stage of a facade kept in _teleport: Outer when first seen at an outer point, Enter
        /// after moving from outer to central, and Inner once seen at an inner point.
        /// </summary>
        public enum EState
        {
            Outer = 0,
            Enter = 1,
            Inner = 2,
        }

        /// <summary>
        /// Progress of each facade in transit; an entry is removed when the facade is made visible
        /// again, so a missing key means the facade is not passing through.
        /// </summary>
        private readonly Dictionary<IAIFacade, EState> _teleport = new Dictionary<IAIFacade, EState>();
        private IPathGraph _pathGraph;
        private IState[] _states;
        private PlayMakerFSM _fsm;
        private WayPoint[] _wayPoints;
        private SignalBus _signalBus;

        /// <summary>
        /// When set, hidden facades get a teleport multiplier of 150 instead of 1.
        /// </summary>
        public bool IsInstantMoving;

        public override void Initialize()
        {
            base.Initialize();

            _fsm = GetComponent<PlayMakerFSM>();
            _signalBus.Subscribe<PathChangedSignal>(OnPathChanged);
        }

        [Inject]
        public void Construct(IState[] states, IPathGraph pathGraph, SignalBus signalBus)
        {
            _pathGraph = pathGraph;
            _states = states;
            _signalBus = signalBus;

            // Waypoints the graph reports for this object; the pair loops here and in
            // OnPathChanged, and the part building below, all use this array.
            _wayPoints = _pathGraph.GetWayPoints(gameObject);

            // Detaching comes before the searches, so each path between two of this object's
            // waypoints is searched while they are not attached to it.
            DetachFromPath();
            List<WayPoint> wayPointsIntoTeleport = new List<WayPoint>();
            // Each unordered pair is searched once (j starts after i), and waypoints on any
            // resulting path are gathered, duplicates included, to orient each part below.
            for (int i = 0; i < _wayPoints.Length; i++)
            {
                for (int j = i + 1; j < _wayPoints.Length; j++)
                {
                    Path path = _pathGraph.SearchPath(_wayPoints[i].transform.position, _wayPoints[j].transform.position);
                    wayPointsIntoTeleport.AddRange(path.WayPoints);
                }
            }

            _wayPoints.ForEach(x =>
            {
                // Whichever of the first two connected waypoints lies on those paths goes first,
                // the waypoint itself second and the other neighbour third; each waypoint must
                // have at least two connections.
                TeleporterPart part = wayPointsIntoTeleport.Contains(x.ConnectedWayPoints[0])
                    ? part = new TeleporterPart(x.ConnectedWayPoints[0], x, x.ConnectedWayPoints[1], this)
                    : new TeleporterPart(x.ConnectedWayPoints[1], x, x.ConnectedWayPoints[0], this);

                float currentPos = float.MaxValue;
                int actualIndex = 0;

                // Picks the state nearest this waypoint; the strict < keeps the earlier index on
                // ties, e.g. distances 2.0, 0.5, 0.5 select index 1.
                for (int i = 0; i < _states.Length; i++)
                {
                    var distance = Vector3.Distance(x.transform.position, _states[i].GetGameObject().transform.position);

                    if (distance < currentPos)
                    {
                        currentPos = distance;
                        actualIndex = i;
                    }
                }

                (_states[actualIndex] as TeleportState)?.SetTeleportPart(part);
            });
        }

        public Bounds GetBounds()
        {
            // The bounds start from the first state's bounds; with no such state they are empty at
            // the origin.
            Bounds bounds = new Bounds();
            bool hasBounds = false;

            foreach (IState item in _states)
                if (item is IBounds)
                {
                    // The first IBounds state replaces the default bounds instead of being merged
                    // into them, so the result is not stretched to include the origin.
                    if (hasBounds)
                        bounds.Encapsulate((item as IBounds).GetBounds());
                    else
                        bounds = (item as IBounds).GetBounds();
                    hasBounds = true;
                }

            return bounds;
        }

        public void AttachToPath()
        {
            WayPoint[] wayPoints = _wayPoints;
            // _wayPoints is null until Construct has run, and in that case attaching does nothing.
            if (wayPoints == null)
                return;

            wayPoints.ForEach(x => { _pathGraph.ToggleGameObjectAttachment(x, gameObject, true); });
        }

        public void DetachFromPath()
        {
            WayPoint[] wayPoints = _wayPoints;
            if (wayPoints == null)
                return;

            wayPoints.ForEach(x => { _pathGraph.ToggleGameObjectAttachment(x, gameObject, false); });
        }
        
        public bool CheckWayPoint(WayPoint point)
        {
            return _wayPoints.ContainsItem(point);
        }

        public virtual WayPoint[] GetWayPoints()
        {
            return _wayPoints;
        }

        public void Teleported(IAIFacade facade)
        {
            // Only the first state whose part reports something other than None is handled; the
            // return at the end of the loop body stops after it.
            foreach (IState item in _states)
            {
                // Items that are not a TeleportState, and states without a part, fall back to None
                // and are skipped.
                TeleporterPart.State part = (item as TeleportState)?.GetTeleportPart()?.CheckState(facade) ?? TeleporterPart.State.None;

                switch (part)
                {
                    case TeleporterPart.State.None:
                        continue;
                    case TeleporterPart.State.Outer:
                        // Example: a facade first seen at an outer point is recorded as Outer. If
                        // it then reaches a central point it becomes Enter and is hidden. If it
                        // comes back to an outer point while in Enter, it is shown again at
                        // multiplier 1 and forgotten.
                        if (_teleport.ContainsKey(facade))
                        {
                            switch (_teleport[facade])
                            {
                                case EState.Enter:
                                    facade.GetViewController().SetVisibility(true);
                                    facade.GetMovementController().SetTeleportMultiplier(1);
                                    _teleport.Remove(facade);
                                    break;
                                case EState.Inner:
                                    break;
                                case EState.Outer:
                                    break;
                                default:
                                    break;
                            };
                        }
                        else
                        {
                            _teleport.Add(facade, EState.Outer);
                        }
                        break;
                    case TeleporterPart.State.Central:
                        // Untracked facades at a central point are ignored; a facade coming from
                        // Inner has crossed, so it is shown again at multiplier 1 and forgotten.
                        if (_teleport.ContainsKey(facade))
                            switch (_teleport[facade])
                            {
                                case EState.Outer:
                                    // Removing before Add is needed because Dictionary.Add throws
                                    // on a key that already exists.
                                    _teleport.Remove(facade);
                                    facade.GetViewController().SetVisibility(false);
                                    facade.GetMovementController().SetTeleportMultiplier(IsInstantMoving ? 150 : 1);
                                    _teleport.Add(facade, EState.Enter);
                                    break;
                                case EState.Inner:
                                    facade.GetViewController().SetVisibility(true);
                                    facade.GetMovementController().SetTeleportMultiplier(1);
                                    _teleport.Remove(facade);
                                    break;
                                case EState.Enter:
                                    break;
                                default:
                                    break;
                            }
                        break;
                    case TeleporterPart.State.Inner:
                        // Inner replaces any earlier stage; Remove does nothing for an absent
                        // facade and keeps the Add below from throwing on an existing key.
                        _teleport.Remove(facade);
                        facade.GetViewController().SetVisibility(false);
                        facade.GetMovementController().SetTeleportMultiplier(IsInstantMoving ? 150 : 1);
                        _teleport.Add(facade, EState.Inner);
                        break;
                    default:
                        break;
                }

                return;
            }
        }

        public void OnPathChanged()
        {
            // Every pair of this object's waypoints must still be connected in the graph; the
            // first broken pair exits all states and ends the check.
            for (int i = 0; i < _wayPoints.Length; i++)
            {
                for (int j = i + 1; j < _wayPoints.Length; j++)
                {
                    int indexOne = _pathGraph.GetWayPointIndex(_wayPoints[i]);
                    int indexTwo = _pathGraph.GetWayPointIndex(_wayPoints[j]);

                    bool result = _pathGraph.IsPathOk(indexOne, indexTwo);

                    if (!result)
                    {
                        _states.ForEach((x) => x.Exit());
                        return;
                    }
                }
            }

            // Reached only when every pair passes, including when there are fewer than two
            // waypoints, so all states are entered.
            _states.ForEach((x) => x.Enter());
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Matches the subscription in Initialize, so the bus stops calling this handler once
            // the object is destroyed.
            _signalBus.Unsubscribe<PathChangedSignal>(OnPathChanged);
        }
    }
}
