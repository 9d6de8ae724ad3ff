/*
 * Holds one language's strings as parallel Keys and Values arrays, tagged by Id.
 */
using UnityEngine;

namespace Game.Systems.LocalizationSystem
{
    public class LocalizationAsset : ScriptableObject
    {
        public string Id;
        public string[] Keys;
        public string[] Values;
    }
}
