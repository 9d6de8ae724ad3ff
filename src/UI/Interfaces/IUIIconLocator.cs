/*
 * Asynchronous sprite lookups by game concept: resources, goals, boosters, bonuses, workers,
 * hints, spells, outlines and gamepad buttons. Every method returns void and passes the Sprite to
 * a callback. Code that needs the sprite must therefore run inside that callback, not after the
 * call.
 */
using System;
using Game.Effects.FXOutline;
using Game.Entities.Enums;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BoosterManager.Interfaces;
using Game.Managers.GoalManager.Interfaces;
using Game.Managers.SpellManager;
using Game.UI.Hint;
using UnityEngine;

namespace Game.UI.Interfaces
{
    public interface IUIIconLocator
    {
        void GetResourceIconAsync(EResourceType resourceType, Action<Sprite> callback);
        void GetGoalIconAsync(IGoal goal, Action<Sprite> callback);
        /// <summary>
        /// Goal icons can be looked up either by IGoal or by icon name.
        /// </summary>
        void GetGoalIconAsync(string goalIcon, Action<Sprite> callback);
        void GetBoosterIconAsync(IBooster icon, string syffix, Action<Sprite> callback);
        void GetGamepadIconAsync(string icon, Action<Sprite> callback);
        void GetBonusIconAsync(IBonus icon, string syffix, Action<Sprite> callback);
        void GetWorkerIconAsync(EWorkerType icon, Action<Sprite> callback);
        void GetIconToStringAsync(string name, Action<Sprite> callback);
        void GetHintIconAsync(UIHint.UIHintType name, Action<Sprite> callback);
        /// <summary>
        /// Flying resource icons take an int alongside the effect type; the gold variant below
        /// takes the same parameters.
        /// </summary>
        void GetFlyingResourceIconAsync(EResourceEffectType resourceType, int num, Action<Sprite> callback);
        void GetFlyingResourceGoldIconAsync(EResourceEffectType resourceType, int num, Action<Sprite> callback);
        void GetResourceIconMiniAsync(EResourceType resourceType, Action<Sprite> callback);
        void GetResourceTapIconAsync(EResourceType resourceType, Action<Sprite> callback);
        /// <summary>
        /// Outline sprites depend on both outline type and thickness.
        /// </summary>
        void GetOutlineIconAsync(FXOutline.EOutlineType type, FXOutline.EOutlineThickness thickness, Action<Sprite> callback);
        /// <summary>
        /// Spell icons and their backs take the same type and string pair.
        /// </summary>
        void GetSpellIconAsync(ESpellType type, string syffix, Action<Sprite> callback);
        void GetSpellBackIconAsync(ESpellType type, string syffix, Action<Sprite> callback);
    }
}
