/*
 * Scriptable-object installer for the bonus system. It splits each configured BonusSettings into a
 * player half and a balance half, and declares every bonus signal. It binds the three bonus
 * factories to their own sub-container installers. It then binds BonusManager with the two lists,
 * visible only to it.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Game.Managers.BonusManager
{
    [CreateAssetMenu(fileName = "BonusManagerInstaller", menuName = "Installers/BonusManagerInstaller")]
    public class BonusManagerInstaller : ScriptableObjectInstaller<BonusManagerInstaller>
    {
        public List<BonusSettings> Settings;

        public override void InstallBindings()
        {
            var bonusPlayerSettings = new List<BonusPlayerSettings>();
            var bonusBalanceSettings = new List<BonusBalanceSettings>();

            Settings.ForEach(x =>
            {
                // Called on each entry before its two halves are read, so what it sets is in place
                // when they are collected.
                x.AssociateType();
                bonusPlayerSettings.Add(x.PlayerSettings);
                bonusBalanceSettings.Add(x.BalanceSettings);
            });

            // Signals must be declared before any subscriber or Fire call resolves them, otherwise
            // SignalBus rejects them.
            Container.DeclareSignal<Signals.CancelBonusSignal>();
            Container.DeclareSignal<Signals.UpdateBonusSignal>();
            Container.DeclareSignal<Signals.StartBonusSignal>();
            Container.DeclareSignal<Signals.StopBonusSignal>();
            Container.DeclareSignal<Signals.BonusCountChangedSignal>();
            Container.DeclareSignal<Signals.HammerBonusApplied>();
            Container.DeclareSignal<Signals.BonusSpentSignal>();
            Container.DeclareSignal<Signals.BonusAcquireSignal>();

            // Each Create call runs BonusInstaller in a fresh sub-container with the two arguments
            // available for injection; this is how BonusInstaller's [Inject] fields get their
            // values.
            Container.BindFactory<BonusPlayerSettings, BonusBalanceSettings, Bonus, Bonus.Factory>().FromSubContainerResolve().ByInstaller<BonusInstaller>();

            Container.BindFactory<BonusPlayerSettings, BonusBalanceSettings, HammerBonus, HammerBonus.Factory>()
                .FromSubContainerResolve().ByInstaller<HammerBonusInstaller>();

            Container.BindFactory<BonusPlayerSettings, BonusBalanceSettings, CancelBonus, CancelBonus.Factory>()
                .FromSubContainerResolve().ByInstaller<CancelBonusInstaller>();

            // Binding the two lists only into BonusManager keeps these plain List types from being
            // resolved elsewhere.
            Container.BindInterfacesAndSelfTo<BonusManager>().AsSingle().NonLazy();
            Container.BindInstance(bonusPlayerSettings).WhenInjectedInto<BonusManager>();
            Container.BindInstance(bonusBalanceSettings).WhenInjectedInto<BonusManager>();
        }
    }
}
