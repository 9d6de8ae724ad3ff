/*
 * Supplies a goal-attention position and a ScaleSettings value; GetScaleSettingsParam lets the
 * caller choose the return type T.
 */
using Game.Entities.Settings;
using UnityEngine;

namespace Game.Entities.Interactable.Interfaces {
    public interface IGoalAttentionSettingsProvider {
       Vector3 GetGoalAttentionPosition();

       ScaleSettings GetScaleSettings();

       T GetScaleSettingsParam<T>();
    }
}
