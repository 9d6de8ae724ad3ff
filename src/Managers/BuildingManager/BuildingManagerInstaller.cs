/*
 * Picks the BuildingsAsset whose Level equals the saved current level and binds it only into
 * BuildingManager, then binds BuildingManager. With no match, nothing is bound and the optional
 * constructor argument stays null.
 */
using System.Linq;
using Game.Managers.SaveManager.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.Managers.BuildingManager
{
    [CreateAssetMenu(fileName = "BuildingManagerInstaller", menuName = "Installers/BuildingManagerInstaller")]
    public class BuildingManagerInstaller : ScriptableObjectInstaller<BuildingManagerInstaller>
    {
        public BuildingsAsset[] buildingsAssets;

        public override void InstallBindings()
        {
            // ISaveManager has to be resolvable already while these bindings are installed, since
            // the level is read here and not at injection time.
            var level = Container.Resolve<ISaveManager>().GetActiveStorage().GetCurrentLevel();
            // Takes the first asset with that level if several match.
            var buildingAsset = buildingsAssets.ToList().Find(x => x.Level == level);
            
            if (buildingAsset != null)
            {
                Container.BindInstance(buildingAsset).WhenInjectedInto<BuildingManager>();
            }
            
            Container.BindInterfacesAndSelfTo<BuildingManager>().AsSingle().NonLazy();
        }
    }
}
