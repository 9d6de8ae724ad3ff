/*
 * Asset-menu installer that binds one shared ControllSettings, resolvable as itself and through
 * its interfaces, created on first request.
 */
using UnityEngine;
using Zenject;
using Game.Systems.ControlSettings;

[CreateAssetMenu(fileName = "ControllSettingsInstraller", menuName = "Installers/ControllSettingsInstraller")]
public class ControllSettingsInstraller : ScriptableObjectInstaller<ControllSettingsInstraller>
{
    public override void InstallBindings()
    {
        Container.BindInterfacesAndSelfTo<ControllSettings>().AsSingle();
    }
}
