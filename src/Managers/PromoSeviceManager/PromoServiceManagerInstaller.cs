/*
 * Declares PromoLoadedSignal and binds the feed URL string so that only PromoServiceManager
 * receives it. It then creates the manager as a single non-lazy component on its own GameObject,
 * so Start runs as soon as the container is built.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.PromoSeviceManager
{
    [CreateAssetMenu(fileName = "PromoServiceManagerInstaller", menuName = "Installers/PromoServiceManagerInstaller")]
    public class PromoServiceManagerInstaller : ScriptableObjectInstaller<PromoServiceManagerInstaller>
    {
        public string UrlPromo = "http://promo.tellaria.example/promo2.xml";

        public override void InstallBindings()
        {
            Container.DeclareSignal<PromoLoadedSignal>();

            Container.BindInstance(UrlPromo).WhenInjectedInto<PromoServiceManager>();

            Container.Bind<PromoServiceManager>()
                .FromNewComponentOnNewGameObject()
                .WithGameObjectName("PromoServiceManager")
                .AsSingle()
                .NonLazy();
        }
    }
}
