/*
 * Installer asset, created from the Installers asset menu, that registers the screen settings with
 * Zenject.
 */
using UnityEngine;
using Zenject;

namespace Game.Systems.ScreenSettings
{
    [CreateAssetMenu(fileName = "ScreenSettingsInsteller", menuName = "Installers/ScreenSettingsInsteller")]
    public class ScreenSettingsInsteller : ScriptableObjectInstaller<ScreenSettingsInsteller>
    {
        public override void InstallBindings()
        {
            // Binding the interfaces too registers IInitializable, so Zenject calls Initialize on
            // the one shared instance.
            Container.BindInterfacesAndSelfTo<ScreenSettings>().AsSingle();
        }
    }
}
