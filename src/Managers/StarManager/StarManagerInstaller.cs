/*
 * Installer asset that declares StarsUpdatedSignal and binds StarManager as a non-lazy singleton.
 * It also supplies the maximum star count, which is set on the asset.
 */
using Game.Managers.StarManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.Managers.StarManager
{
    [CreateAssetMenu(fileName = "StarManagerInstaller", menuName = "Installers/StarManagerInstaller")]
    public class StarManagerInstaller : ScriptableObjectInstaller<StarManagerInstaller>
    {
        public int MaxCountStar = 10;

        public override void InstallBindings()
        {
            Container.DeclareSignal<StarsUpdatedSignal>();

            // The Id and WhenInjectedInto limit this int to StarManager's parameter tagged
            // MaxCountStar.
            Container.BindInstance(MaxCountStar).WithId("MaxCountStar").WhenInjectedInto<StarManager>();
            Container.BindInterfacesAndSelfTo<StarManager>().AsSingle().NonLazy();
        }
    }
}
