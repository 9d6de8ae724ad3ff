/*
 * Declares the audio settings update signal so it can be fired and subscribed on the SignalBus. It
 * also binds AudioSettings as a single instance together with its interfaces.
 */
using Game.Systems.AudioSettings.Signals;
using UnityEngine;
using Zenject;

namespace Game.Systems.AudioSettings
{
    [CreateAssetMenu(
        fileName = "AudioSettingsInstaller",
        menuName = "Installers/AudioSettingsInstaller")]
    public class AudioSettingsInstaller : ScriptableObjectInstaller<AudioSettingsInstaller>
    {
        public override void InstallBindings()
        {
            Container.DeclareSignal<AudioSettingsUpdatedSignal>();
            Container.BindInterfacesAndSelfTo<AudioSettings>().AsSingle();
        }
    }
}
