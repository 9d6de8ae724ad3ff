/*
 * Asset-menu installer that declares the four cabinet signals and binds CabinetManager as a
 * non-lazy singleton.
 */
using Game.Managers.Cabinet;
using static Game.UI.Cabinet.CabinetSignals;
using UnityEngine;
using Zenject;

[CreateAssetMenu(fileName = "CabinetManagerInstaller", menuName = "Installers/CabinetManagerInstaller")]
public class CabinetManagerInstaller : ScriptableObjectInstaller<CabinetManagerInstaller>
{
    public CabinetItemSettings[] ItemSettings;

    public override void InstallBindings()
    {
        Container.DeclareSignal<CabinetObjectUnlockSignal>();
        Container.DeclareSignal<CabinetItemCreatedSignal>();
        Container.DeclareSignal<CabinetItemPositionUpdateSignal>();
        Container.DeclareSignal<CabinetStartFxSignal>();
        Container.BindInterfacesAndSelfTo<CabinetManager>().AsSingle().NonLazy();
        // The settings array is bound with the id "ItemSettings" and only for CabinetManager, so
        // its injection point must request that id.
        Container.BindInstance(ItemSettings).WithId(nameof(ItemSettings)).WhenInjectedInto<CabinetManager>();
    }
}
