/*
 * Defines the chest data edited in the inspector and registers ChestManager as a non-lazy
 * singleton. This asset's ChestSetSettings is bound only for ChestManager. Each ChestSet holds
 * weighted items. ChestSetSettings holds the star and level lists of sets plus a level-complete
 * count. Odin attributes flag empty arrays or lists and hide the count field of life-restore
 * items.
 */
using System;
using System.Collections.Generic;
using Game.Helpers;
using Sirenix.OdinInspector;
using Zenject;
using UnityEngine;

namespace Game.Managers.ChestManager
{
    [CreateAssetMenu(fileName = "ChestManagerInstaller", menuName = "Installers/ChestManagerInstaller")]
    public class ChestManagerInstaller : ScriptableObjectInstaller<ChestManagerInstaller>
    {
        public ChestSetSettings ChestSetSettings;

        public override void InstallBindings()
        {
            Container.BindInstance(ChestSetSettings).WhenInjectedInto<ChestManager>();
            Container.BindInterfacesAndSelfTo<ChestManager>().AsSingle().NonLazy();
        }
    }

    [Serializable]
    public class ChestSetItem
    {
        public ChestSetItemType ItemType;

        bool HideCount()
        {
            return ItemType == ChestSetItemType.LifeRestore;  
        }
        
        /// <summary>
        /// Hidden for LifeRestore, whose Count ChestManager.ApplyChest does not use.
        /// </summary>
        [Sirenix.OdinInspector.HideIf("HideCount")]
        public int Count = 1;

        /// <summary>
        /// Weight passed to WeightedRandom.Choose when a set picks its single item.
        /// </summary>
        public int Weight = 1;
    }
    
    [Serializable]
    public class ChestSet
    {

        /// <summary>
        /// The inspector flags a set with no items.
        /// </summary>
        [ValidateInput("IsNotEmpty", message: "You need to add at least 1 item.")]
        public ChestSetItem[] ChestItems;


        bool IsNotEmpty(ChestSetItem[] items)
        {
            return items != null && items.Length > 0;
        }


        /// <summary>
        /// Uses the caller's Random so one generator serves every set in a chest roll.
        /// </summary>
        public ChestSetItem GetRandomItem(System.Random rand)
        {
            return WeightedRandom.Choose(ChestItems, x => x.Weight, rand);
        }
    }
    
    
    [Serializable]
    public class ChestSetSettings
    {
        bool IsNotEmpty(List<ChestSet> list)
        {
            return list != null && list.Count > 0;
        }

        [ValidateInput("IsNotEmpty", message: "You need to add at least 1 set.")]
        public List<ChestSet> StarChestSets = new List<ChestSet>();
        
        
        
        [Space]
        
        
        
        [ValidateInput("IsNotEmpty", message: "You need to add at least 1 set.")]
        public List<ChestSet> LevelChestSets = new List<ChestSet>();

        /// <summary>
        /// Returned as-is by ChestManager.GetLevelCompleteCount.
        /// </summary>
        [Space] public int LevelCompleteCount = 10;
    }
}
