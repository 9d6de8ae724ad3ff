/*
 * Registers the bar manager as a non-lazy singleton under its interfaces and own type. It also
 * registers a pool of bars made from the prefab, with five created up front and parented under the
 * game canvas child named InteractionBar.
 */
using Game.UI.GameCanvas;
using UnityEngine;
using Zenject;

namespace Game.UI.InteractionBar
{
  [CreateAssetMenu(fileName = "InteractionBarInstaller", menuName = "Installers/InteractionBarInstaller")]
  public class InteractionBarInstaller : ScriptableObjectInstaller<InteractionBarInstaller>
  {
    public GameObject InteractionBarPrefab;

    public override void InstallBindings()
    {
      Container.BindInterfacesAndSelfTo<InteractionBarManager>().AsSingle().NonLazy();
      
      Container.BindMemoryPool<InteractionBar, InteractionBar.Pool>()
               .WithInitialSize(5)
               .FromComponentInNewPrefab(InteractionBarPrefab)
               .WithGameObjectName(nameof(InteractionBar))
               .UnderTransform(x => x.Container.Resolve<UIGameCanvas>().transform.Find("InteractionBar"))
               .NonLazy();
    }
  }
}
