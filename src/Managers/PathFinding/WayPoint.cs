/*
 * Graph node component that holds its neighbour waypoints, the GameObjects attached to it,
 * notify-only objects, a type and a virtual layer, plus an optional teleport. The attached objects
 * are what PathGraph counts as occupancy, adding cost and marking routes Blocked. The add and
 * remove helpers keep each array free of duplicates; removal swaps in the last element, so order
 * is not kept.
 */
using System;
using Game.Managers.PathFinding.Interfaces;
using Game.Systems.AISystem.Interfaces;
using Game.Systems.VirtualSortingSystem;
using UnityEngine;

namespace Game.Managers.PathFinding
{
    public class WayPoint : MonoBehaviour, ITeleportable
    {
        /// <summary>
        /// Starts empty; each entry counts toward GetGameObjectsCount.
        /// </summary>
        public GameObject[] ConnectedGameObjects = new GameObject[0];
        public GameObject[] ConnectedNotifyGameObjects = new GameObject[0];
        public WayPoint[] ConnectedWayPoints = new WayPoint[0];
        public EWayPointType Type;
        public EVirtualLayer Layer = EVirtualLayer.Layer5;

        private ITeleport _teleport;

        public GameObject[] GetGameObjects()
        {
            return (ConnectedGameObjects);
        }

        public int GetGameObjectsCount()
        {
            return ConnectedGameObjects.Length;
        }

        /// <summary>
        /// Swap-remove: removing A from [A, B, C] yields [C, B]. Nothing changes if go is absent.
        /// </summary>
        public void RemoveGameObjectLink(GameObject go)
        {
            var id = Array.IndexOf(ConnectedGameObjects, go);
            if (id > -1)
            {
                if (id < ConnectedGameObjects.Length - 1)
                {
                    ConnectedGameObjects[id] = ConnectedGameObjects[ConnectedGameObjects.Length - 1];
                }
                Array.Resize(ref ConnectedGameObjects, ConnectedGameObjects.Length - 1);
            }
        }

        /// <summary>
        /// Appends only when go is absent, so a second add is ignored.
        /// </summary>
        public void AddGameObjectLink(GameObject go)
        {
            var id = Array.IndexOf(ConnectedGameObjects, go);
            if (id < 0)
            {
                Array.Resize(ref ConnectedGameObjects, ConnectedGameObjects.Length + 1);
                ConnectedGameObjects[ConnectedGameObjects.Length - 1] = go;
            }
        }

        /// <summary>
        /// The same swap-remove applied to the notify array.
        /// </summary>
        public void RemoveGameObjectWeakLink(GameObject go)
        {
            var id = Array.IndexOf(ConnectedNotifyGameObjects, go);
            if (id > -1)
            {
                if (id < ConnectedNotifyGameObjects.Length - 1)
                {
                    ConnectedNotifyGameObjects[id] = ConnectedNotifyGameObjects[ConnectedNotifyGameObjects.Length - 1];
                }
                Array.Resize(ref ConnectedNotifyGameObjects, ConnectedNotifyGameObjects.Length - 1);
            }
        }

        public void Teleporting(IAIFacade aiFacade)
        {
            // Does nothing unless a teleport has been set.
            _teleport?.Teleported(aiFacade);
        }

        public void SetTeleport(ITeleport teleport)
        {
            _teleport = teleport;
        }

        public bool IsTeleport()
        {
            return _teleport != null;
        }
    }
}
