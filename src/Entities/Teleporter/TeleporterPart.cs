/*
 * Groups the three waypoints of one teleporter side and registers the parent teleport on all three
 * as soon as it is constructed. CheckState compares an agent's most recent waypoint by reference
 * with the outer, central and inner points to tell which of them it reached last.
 */
using Game.Managers.PathFinding;
using Game.Managers.PathFinding.Interfaces;
using Game.Systems.AISystem.Interfaces;
using UnityEngine;

namespace Game.Entities.Teleporter
{
    public class TeleporterPart
    {
        public WayPoint CentralPoint;
        public WayPoint InnerPoint;
        public WayPoint OuterPoint;
        public ITeleport ParentTeleport;
        public TeleporterPart(WayPoint innerPoint, WayPoint centralPoint, WayPoint outerPoint, ITeleport parentTeleport)
        {
            OuterPoint = outerPoint;
            CentralPoint = centralPoint;
            InnerPoint = innerPoint;
            ParentTeleport = parentTeleport;
            Attach();
        }

        private void Attach()
        {
            OuterPoint.SetTeleport(ParentTeleport);
            CentralPoint.SetTeleport(ParentTeleport);
            InnerPoint.SetTeleport(ParentTeleport);
        }

        public State CheckState(IAIFacade facade)
        {
            var fe = facade.GetMovementController().GetLatestWayPoint();
            if (fe == OuterPoint)
                return State.Outer;
            if (fe == CentralPoint)
                return State.Central;
            // A waypoint that is none of the three gives State.None, which is also the enum's zero
            // default.
            return fe == InnerPoint ? State.Inner : State.None;
        }

        public enum State
        {
            None = 0,
            Outer = 1,
            Central = 2,
            Inner = 3
        }
    }
}
