/*
 * Zenject installer asset that declares the change signal and binds the localization singleton and
 * the window-title handler. The asset array and DefaultId are bound only for injection into
 * LocalizationSystem, so other string consumers don't receive DefaultId.
 */
using UnityEngine;
using Zenject;

namespace Game.Systems.LocalizationSystem
{
    [CreateAssetMenu(fileName = "LocalizationSystemInstaller", menuName = "Installers/LocalizationSystemInstaller")]
    public class LocalizationSystemInstaller : ScriptableObjectInstaller<LocalizationSystemInstaller>
    {
        public string DefaultId;
        public LocalizationAsset[] LocalizationAssets;

        public override void InstallBindings()
        {
            Container.DeclareSignal<LocalizationChangedSignal>();
            Container.BindInstance(LocalizationAssets).WhenInjectedInto<LocalizationSystem>();
            Container.BindInstance(DefaultId).WhenInjectedInto<LocalizationSystem>();
            // Binding the interfaces as well lets Zenject call Initialize and Dispose.
            Container.BindInterfacesAndSelfTo<LocalizationSystem>().AsSingle();
            Container.BindInterfacesAndSelfTo<ApplicationNameLocalizationHandler>().AsSingle();
        }
    }
}
