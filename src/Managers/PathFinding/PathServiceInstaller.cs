/*
 * Declares PathChangedSignal so PathGraph can fire it, and binds one PathGraph built from this
 * object's child WayPoint components.
 */
using Game.Managers.PathFinding.Interfaces;
using Game.Managers.PathFinding.Signals;
using Zenject;

namespace Game.Managers.PathFinding
{
    public class PathServiceInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.DeclareSignal<PathChangedSignal>();
            // This array is injected only into PathGraph.
            Container.BindInstance(GetComponentsInChildren<WayPoint>()).AsSingle().WhenInjectedInto<PathGraph>();
            // A single PathGraph is shared as IPathGraph and as itself.
            Container.BindInterfacesAndSelfTo<PathGraph>().AsSingle();
        }
    }
}
