/*
 * Binds the FSMMap component on this installer's GameObject as one shared instance under its own
 * type and its interfaces.
 */
using Zenject;

namespace Game.FSMCustom 
{
    public class FSMInstaller : MonoInstaller<FSMInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<FSMMap>().FromMethod((x) => gameObject.GetComponent<FSMMap>()).AsSingle();
        }
    }
}
