/*
 * Sub-container installer used by Bonus.Factory: it binds one non-lazy Bonus and hands it the two
 * settings objects injected into this installer, visible only to that Bonus.
 */
using Zenject;

namespace Game.Managers.BonusManager
{
    public class BonusInstaller : Installer<BonusInstaller>
    {
        [Inject]
        private BonusPlayerSettings Settings;
        [Inject]
        private BonusBalanceSettings BalanceSettings;
        
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<Bonus>().AsSingle().NonLazy();
            Container.BindInstance(Settings).WhenInjectedInto<Bonus>();
            Container.BindInstance(BalanceSettings).WhenInjectedInto<Bonus>();
        }
    }
}
