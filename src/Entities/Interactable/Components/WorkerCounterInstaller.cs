/*
 * Hands every SkeletonAnimation below this object to WorkerCounter as its icons, and binds the
 * WorkerCounter found in the children as a single instance.
 */
using Spine.Unity;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable.Components
{
    public class WorkerCounterInstaller : MonoInstaller<WorkerCounterInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInstance(ResolveWorkerIcons()).WhenInjectedInto<WorkerCounter>();
            Container.BindInterfacesAndSelfTo<WorkerCounter>().FromMethod(x => gameObject.GetComponentInChildren<WorkerCounter>()).AsSingle();
        }

        private SkeletonAnimation[] ResolveWorkerIcons()
        {
            // Inactive ones are included because WorkerCounter switches icons off.
            return gameObject.GetComponentsInChildren<SkeletonAnimation>(true);
        }
    }
}
