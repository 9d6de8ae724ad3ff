/*
 * Building contract: its GameObject and a goal tag string.
 */
using UnityEngine;

namespace Game.Managers.BuildingManager.Interfaces {
    public interface IBuilding {
        GameObject GetGameObject ();

        string GetGoalTag ();
    }
}
