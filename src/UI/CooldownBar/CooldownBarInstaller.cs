/*
 * Editor-created installer asset that declares the two cooldown signals, registers
 * CooldownBarManager as one eagerly created instance under all its interfaces, and binds a pool of
 * CooldownBar prefab instances.
 */
#region NAMESPACES

using Game.UI.CooldownBar.Signals;
using Game.UI.GameCanvas;
using UnityEngine;
using Zenject;

#endregion

namespace Game.UI.CooldownBar
{
  [CreateAssetMenu(fileName = "CooldownBarInstaller", menuName = "Installers/CooldownBarInstaller")]
  public class CooldownBarInstaller : ScriptableObjectInstaller<CooldownBarInstaller>
  {
    public GameObject CooldownBarPrefab;

    public override void InstallBindings()
    {
      Container.DeclareSignal<CooldownStopSignal>();
      Container.DeclareSignal<CooldownStartSignal>();
      Container.BindInterfacesAndSelfTo<CooldownBarManager>().AsSingle().NonLazy();
      // Three bars are created up front and parented under the "CooldownBar" child of the game
      // canvas.
      Container.BindMemoryPool<CooldownBar, CooldownBar.Pool>()
        .WithInitialSize(3)
        .FromComponentInNewPrefab(CooldownBarPrefab)
        .WithGameObjectName("CooldownBar")
        .UnderTransform(x => x.Container.Resolve<UIGameCanvas>().transform.Find("CooldownBar"))
        .NonLazy();
    }
  }
}
