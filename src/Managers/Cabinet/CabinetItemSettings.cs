/*
 * ScriptableObject asset, made from the Settings menu, holding an item Id and an integer Price.
 */
using UnityEngine;

namespace Game.Managers.Cabinet
{
    [CreateAssetMenu(fileName = "CabinetItemSettings", menuName = "Settings/CabinetItemSettings")]

    public class CabinetItemSettings : ScriptableObject
    {
        public string Id;
        public int Price;
    }
}
