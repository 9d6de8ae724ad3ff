/*
 * Zenject installer that binds one CancelBonus as a single instance created at startup. It passes
 * in the player and balance settings this installer received by injection, bound so that only
 * CancelBonus receives them.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.BonusManager
{
    public class CancelBonusInstaller : Installer<CancelBonusInstaller>
    {
        [Inject]
        private BonusPlayerSettings Settings;
        [Inject]
        private BonusBalanceSettings BalanceSettings;

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<CancelBonus>()
                .AsSingle()
                .NonLazy();

            Container.BindInstance(Settings)
                .WhenInjectedInto<CancelBonus>();

            Container.BindInstance(BalanceSettings)
                .WhenInjectedInto<CancelBonus>();
        }
    }
}
