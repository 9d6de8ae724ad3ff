/*
 * Fills a test DI container with the game's bindings by loading the GameSceneContext resource and
 * running its installers in three groups: installer prefabs, then mono installers, then scriptable
 * object installers. An installer is skipped when its exact runtime type is in the exclude list.
 * RebindLevelSettingsTo can then replace the level settings provider with a test provider that
 * returns one fixed LevelSettings asset.
 */
using Zenject;
using UnityEngine;
using Game.Managers;
using Game.Managers.LevelSettingsManager;
using System;

namespace Game.Tests.Utils
{
    public static class TestContextInstaller
    {
        public static void InstallContext(DiContainer container, Type[] excludeInstallersTypes)
        {
            // Resources.Load returns null if the asset is missing, and the next line would then
            // throw.
            var sceneContextAsset = Resources.Load<SceneContext>("GameSceneContext");
            
            // Install 'MonoInstaller'
            if (sceneContextAsset.InstallerPrefabs != null)
            {
                foreach (var installer in sceneContextAsset.InstallerPrefabs)
                {
                    // Skip 'MonoInstaller'
                    if (Array.IndexOf(excludeInstallersTypes, installer.GetType()) >= 0)
                    {
                        continue;
                    }
                    
                    // A copy of each prefab is made and put under the container's default parent
                    // without keeping world position; the copy's MonoInstaller is injected before
                    // InstallBindings so its Container is set.
                    var obj = GameObject.Instantiate(installer.gameObject);
                    obj.transform.SetParent(container.DefaultParent, false);
                    var monoInstaller = obj.GetComponent<MonoInstaller>();
                    container.Inject(monoInstaller);
                    monoInstaller.InstallBindings();
                }
            }

            // Install 'MonoInstaller'
            if (sceneContextAsset.Installers != null)
            {
                foreach (var installer in sceneContextAsset.Installers)
                {
                    // Skip 'MonoInstaller'
                    if (Array.IndexOf(excludeInstallersTypes, installer.GetType()) >= 0)
                    {
                        continue;
                    }
                    
                    // These installers are the asset's own instances; they are injected and run in
                    // place, with no copy made.
                    container.Inject(installer);
                    installer.InstallBindings();
                }
            }
            
            // Install 'ScriptableObjectInstaller'
            if (sceneContextAsset.ScriptableObjectInstallers != null)
            {
                foreach (var installer in sceneContextAsset.ScriptableObjectInstallers)
                {
                    // Skip 'ScriptableObjectInstaller'
                    if (Array.IndexOf(excludeInstallersTypes, installer.GetType()) >= 0)
                    {
                        continue;
                    }
                    
                    // Scriptable object installers go last, so they can build on bindings made by
                    // the mono installers.
                    container.Inject(installer);
                    installer.InstallBindings();
                }
            }
        }

        public static void RebindLevelSettingsTo(DiContainer container, string resourceName)
        {
            // The settings are stored before the rebind, and FromInstance makes every resolve of
            // ILevelSettingsProvider return this same provider.
            var provider = new TestLevelSettingsProvider();
            provider.SetProvidedLevelSettings(Resources.Load<LevelSettings>(resourceName));

            container.Rebind<ILevelSettingsProvider>()
              .To<TestLevelSettingsProvider>()
              .FromInstance(provider);
        }
    }
}
