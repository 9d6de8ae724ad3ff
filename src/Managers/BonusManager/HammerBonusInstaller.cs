/*
 * Zenject installer that binds one HammerBonus as a single instance created at startup. It passes
 * in the player and balance settings this installer received by injection, bound so that only
 * HammerBonus receives them.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.BonusManager
{
    public class HammerBonusInstaller : Installer<HammerBonusInstaller>
    {
        [Inject]
        private BonusPlayerSettings Settings;
        [Inject]
        private BonusBalanceSettings BalanceSettings;

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<HammerBonus>()
                .AsSingle()
                .NonLazy();

            Container.BindInstance(Settings)
                .WhenInjectedInto<HammerBonus>();

            Container.BindInstance(BalanceSettings)
                .WhenInjectedInto<HammerBonus>();
        }
    }
}
