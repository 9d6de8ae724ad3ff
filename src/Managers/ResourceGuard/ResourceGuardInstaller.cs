/*
 * Installer asset that binds one ResourceGuard, added as a component on a new game object, under
 * its own type and interfaces, built at install time rather than on first injection.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.ResourceGuard
{
    [CreateAssetMenu(fileName = "ResourceGuardInstaller", menuName = "Installers/ResourceGuardInstaller")]
    public class ResourceGuardInstaller : ScriptableObjectInstaller<ResourceGuardInstaller>
    {
        #region ZenjectMethods

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<ResourceGuard>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
        }

        #endregion
    }
}
