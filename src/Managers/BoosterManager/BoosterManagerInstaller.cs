/*
 * Zenject installer asset that splits the inspector's list of paired booster settings into the two
 * lists BoosterManager takes. It also declares the booster signals and binds BoosterManager and
 * BoosterHandler as non-lazy singletons.
 */
using System.Collections.Generic;
using Game.Helpers;
using Game.Managers.BoosterManager.Handlers;
using Game.Managers.BoosterManager.Interfaces;
using Game.Managers.BoosterManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.Managers.BoosterManager
{
#pragma warning disable 649,0414
    [CreateAssetMenu(fileName = "BoosterManagerInstaller", menuName = "Installers/BoosterManagerInstaller")]
    public class BoosterManagerInstaller : ScriptableObjectInstaller<BoosterManagerInstaller>
    {
        public List<BoosterSettings> BoosterSettings;

        public override void InstallBindings()
        {
            var boosterPlayerSettings = new List<BoosterPlayerSettings>();
            var boosterBalanceSettings = new List<BoosterBalanceSettings>();
            // AssociateType runs before the balance entry is added, because the balance Type is
            // hidden in the inspector and gets its value only from the paired player settings.
            BoosterSettings.ForEach(x =>
            {
                x.AssociateType();
                boosterPlayerSettings.Add(x.PlayerSettings);
                boosterBalanceSettings.Add(x.BalanceSettings);
            });
            
            // Signals must be declared on the container before anything can subscribe to them or
            // fire them.
            Container.DeclareSignal<BoosterSpentSignal>();
            Container.DeclareSignal<BoosterAcquireSignal>();
            Container.DeclareSignal<BoosterAppliedSignal>();
            Container.DeclareSignal<BoosterCountChangedSignal>();
            Container.DeclareSignal<BoostersStartAppliedSignal>();
            Container.DeclareSignal<BoostersStopAppliedSignal>();

            // BindInterfacesAndSelfTo also binds IInitializable and IDisposable, so Zenject calls
            // Initialize and Dispose; NonLazy builds the manager at container start, which runs
            // the constructor's subscriptions.
            Container.BindInterfacesAndSelfTo<BoosterManager>().AsSingle().NonLazy();
            
            // Scoped to BoosterManager, so these plain lists do not satisfy other List injections.
            Container.BindInstance(boosterPlayerSettings).WhenInjectedInto<BoosterManager>();
            Container.BindInstance(boosterBalanceSettings).WhenInjectedInto<BoosterManager>();
            
            Container.BindInterfacesAndSelfTo<BoosterHandler>().AsSingle().NonLazy();
        }
    }
    
    [System.Serializable]
    public class BoosterPlayerSettings
    {
        public BoosterType Type;
        public int CountBooster;

        /// <summary>
        /// Name of the type, e.g. Acceleration gives "Acceleration".
        /// </summary>
        public string Icon => Type.ToString();

        public BoosterPlayerSettings(int count, BoosterType type)
        {
            Type = type;
            CountBooster = count;
        }

        /// <summary>
        /// Field-by-field copy; BoosterManager uses it so each Booster holds its own object rather
        /// than the loaded one.
        /// </summary>
        public BoosterPlayerSettings(BoosterPlayerSettings origin)
        {
            Type = origin.Type;
            CountBooster = origin.CountBooster;
        }
    }
    
    [System.Serializable]
    public class BoosterBalanceSettings
    {
        public int UnlockLevel;

        [HideInInspector] 
        public BoosterType Type;

        public BoosterBalanceSettings(int level, BoosterType type)
        {
            UnlockLevel = level;
            Type = type;
        }

        public BoosterBalanceSettings(BoosterBalanceSettings origin)
        {
            UnlockLevel = origin.UnlockLevel;
            Type = origin.Type;
        }
    }
    
    [System.Serializable]
    public class BoosterSettings
    {
        public BoosterPlayerSettings PlayerSettings;
        public BoosterBalanceSettings BalanceSettings;

        /// <summary>
        /// Copies the player type onto the balance settings; both fields must be non-null.
        /// </summary>
        public void AssociateType()
        {
            BalanceSettings.Type = PlayerSettings.Type;
        }
    }
#pragma warning restore 649,0414
}
