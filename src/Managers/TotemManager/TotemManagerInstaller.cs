/*
 * Declares the totem signals and binds TotemManager as a non-lazy singleton. The container
 * therefore builds it at startup, so it subscribes at once, and disposes it through its interface
 * binding.
 */
using Game.Entities.Worker.Signals;
using Game.Managers.TotemManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.Managers.TotemManager
{
    [CreateAssetMenu(fileName = "TotemManagerInstaller", menuName = "Installers/TotemManagerInstaller")]
    public class TotemManagerInstaller : ScriptableObjectInstaller<TotemManagerInstaller>
    {
        public override void InstallBindings()
        {
            Container.DeclareSignal<SpeedInteractUpdatedSignal>();
            Container.DeclareSignal<TotemEffectStartedSignal>();
            Container.BindInterfacesAndSelfTo<TotemManager>().AsSingle().NonLazy();
        }
    }
}
