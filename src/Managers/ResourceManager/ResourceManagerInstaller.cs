/*
 * Installer asset that declares ResourceChangedSignal on the container and binds one
 * ResourceManager under its interfaces, so its Initialize and Dispose are called, created at
 * install time.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.ResourceManager
{
    [CreateAssetMenu(fileName = "ResourceManagerInstaller", menuName = "Installers/ResourceManagerInstaller")]
    public class ResourceManagerInstaller : ScriptableObjectInstaller<ResourceManagerInstaller>
    {
        public override void InstallBindings()
        {
            Container.DeclareSignal<ResourceChangedSignal>();
            Container.BindInterfacesAndSelfTo<ResourceManager>().AsSingle().NonLazy();
        }
    }
}
