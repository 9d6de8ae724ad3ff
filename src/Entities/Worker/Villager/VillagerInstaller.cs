/*
 * Zenject bindings for a villager worker, overriding two installer steps. BindWorkerController
 * binds VillagerController and gives it the GoHomeTimeout value. BindWorkerView takes WorkerView
 * from a child and supplies its effects and renderer groups. It also binds the animation
 * controller and an event listener added to the view's GameObject.
 */
using System.Linq;
using Game.Effects.FXPlayer;

namespace Game.Entities.Worker.Villager
{
    public class VillagerInstaller : WorkerInstaller
    {
        #region Bindings
        
        protected override void BindWorkerController()
        {
            Container.BindInterfacesAndSelfTo<VillagerController>().AsSingle();

            // The Id and WhenInjectedInto limit this value to VillagerController's parameter
            // tagged GoHomeTimeout.
            Container.BindInstance(GoHomeTimeout).WithId("GoHomeTimeout").WhenInjectedInto<VillagerController>();
        }
        
        protected override void BindWorkerView()
        {
            Container.BindInterfacesAndSelfTo<WorkerView>().FromMethod(x=>GetComponentInChildren<WorkerView>()).AsSingle();
            // Effects are bound only when set; WorkerView marks them InjectOptional, so a missing
            // effect is allowed.
            if(RunEffect != null)
            {
                Container.BindInstance(RunEffect).WithId("RunEffect").WhenInjectedInto<WorkerView>();
            }
            if(TeleportationEffect != null)
            {
                Container.BindInstance(TeleportationEffect).WithId("TeleportEffect").WhenInjectedInto<WorkerView>();
            }
            // Each group comes from a named child of the view. Transform.Find returns null when
            // that child is missing, and the next call then throws.
            Container.Bind<UnityEngine.Renderer[]>().WithId("TopRightRenderers").FromMethod(x => 
            {
                var upRight = x.Container.Resolve<WorkerView>().transform.Find("up_right");
                // Only renderers enabled at resolve time are kept, so renderers disabled in the
                // prefab stay off when SetDirection toggles the group.
                return upRight.GetComponentsInChildren<UnityEngine.Renderer>().Where(r => r.enabled == true).ToArray();
            }).WhenInjectedInto<WorkerView>();
            
            Container.Bind<UnityEngine.Renderer[]>().WithId("BottomRightRenderers").FromMethod(x => 
            {
                var upRight = x.Container.Resolve<WorkerView>().transform.Find("down_right");
                return upRight.GetComponentsInChildren<UnityEngine.Renderer>().Where(r => r.enabled == true).
                               ToArray();
            }).WhenInjectedInto<WorkerView>();
            
            Container.Bind<UnityEngine.Renderer[]>().WithId("BottomRenderers").FromMethod(x =>
                                                                {
                                                                    var down = x.Container.Resolve<WorkerView>().transform.Find("down");
                                                                    return down.GetComponentsInChildren<UnityEngine.Renderer>().Where(r => r.enabled == true).ToArray();
                                                                }).WhenInjectedInto<WorkerView>();

            // NonLazy creates the controller when the container starts, even if nothing requests
            // it.
            Container.BindInterfacesAndSelfTo<VillagerAnimationController>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<WorkerAnimatorEventListener>().FromResolveGetter<WorkerView>(x=>x.gameObject.AddComponent<WorkerAnimatorEventListener>()).AsSingle();
        }
        #endregion
    }
}
