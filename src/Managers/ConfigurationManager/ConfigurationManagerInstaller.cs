/*
 * Registers ConfigurationManager at startup and supplies its constructor's string and string
 * array, with both bindings scoped to that class.
 */
using System.IO;
using UnityEngine;
using Zenject;

namespace Game.Managers.ConfigurationManager
{
    [CreateAssetMenu(fileName = "ConfigurationManagerInstaller", menuName = "Installers/ConfigurationManagerInstaller")]
    public class ConfigurationManagerInstaller : ScriptableObjectInstaller<ConfigurationManagerInstaller>
    {
        public string[] AutoLoad = new string[] { };
        public string BasePath   = "cfg";

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<ConfigurationManager>()
                .AsSingle()
                .NonLazy();

            // The base path resolves under Unity's StreamingAssets folder, so the default cfg
            // points at a cfg folder inside it.
            Container.BindInstance(Path.Combine(Application.streamingAssetsPath, BasePath))
                .WhenInjectedInto<ConfigurationManager>();

            Container.BindInstance(AutoLoad)
                .WhenInjectedInto<ConfigurationManager>();
        }
    }
}
