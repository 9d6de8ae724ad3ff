/*
 * Binds FacebookSDK as a single instance with its interfaces, so Zenject registers it as
 * IInitializable and calls Initialize at startup.
 */
using UnityEngine;
using Zenject;

namespace Game.Systems.AnalyticsSystem
{
    [CreateAssetMenu(
        fileName = "FacebookSDKInstaller",
        menuName = "Installers/FacebookSDKInstaller")]
    public class FacebookSDKInstaller : ScriptableObjectInstaller<FacebookSDKInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<FacebookSDK>().AsSingle();
        }
    }
}
