/*
 * Runs in each slot's subcontainer and adds a UIBoosterSlot to the container's default parent
 * object. It feeds Construct with the booster passed to the factory and with parts found on that
 * object. The Button comes from the object itself, and the Text is the first one found on it or
 * its children. Six Image bindings each pick a child image by name, and together they reach
 * Construct as the list it indexes by name.
 */
using System.Linq;
using Game.Managers.BoosterManager.Interfaces;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.BoosterSlot
{
    public class UIBoosterSlotInstaller : Installer<UIBoosterSlotInstaller>
    {
        [Inject]
        public IBooster Booster;
        
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<UIBoosterSlot>()
                .FromNewComponentOn(this.Container.DefaultParent.gameObject)
                .AsSingle()
                .NonLazy();
            
            Container.BindInstance(Booster).WhenInjectedInto<UIBoosterSlot>();
            Container.Bind<Button>().FromResolveGetter<UIBoosterSlot>(x=>x.GetComponent<Button>()).AsSingle().WhenInjectedInto<UIBoosterSlot>();
            Container.Bind<Text>().FromResolveGetter<UIBoosterSlot>(x=>x.GetComponentInChildren<Text>()).AsSingle().WhenInjectedInto<UIBoosterSlot>();
            // ToArray()[0] throws if no child image has this name, so the prefab must contain all
            // six names. Each rule runs only when a UIBoosterSlot is injected.
            Container.Bind<Image>().FromResolveGetter<UIBoosterSlot>(x=>x.GetComponentsInChildren<Image>().Where(y=>y.name=="IconOn").ToArray()[0]).AsTransient().WhenInjectedInto<UIBoosterSlot>();
            Container.Bind<Image>().FromResolveGetter<UIBoosterSlot>(x=>x.GetComponentsInChildren<Image>().Where(y=>y.name=="IconOff").ToArray()[0]).AsTransient().WhenInjectedInto<UIBoosterSlot>();
            Container.Bind<Image>().FromResolveGetter<UIBoosterSlot>(x=>x.GetComponentsInChildren<Image>().Where(y=>y.name=="Lock").ToArray()[0]).AsTransient().WhenInjectedInto<UIBoosterSlot>();
            Container.Bind<Image>().FromResolveGetter<UIBoosterSlot>(x=>x.GetComponentsInChildren<Image>().Where(y=>y.name=="Buy").ToArray()[0]).AsTransient().WhenInjectedInto<UIBoosterSlot>();
            Container.Bind<Image>().FromResolveGetter<UIBoosterSlot>(x=>x.GetComponentsInChildren<Image>().Where(y=>y.name=="Arrow").ToArray()[0]).AsTransient().WhenInjectedInto<UIBoosterSlot>();
            Container.Bind<Image>().FromResolveGetter<UIBoosterSlot>(x=>x.GetComponentsInChildren<Image>().Where(y=>y.name=="CountBack").ToArray()[0]).AsTransient().WhenInjectedInto<UIBoosterSlot>();
        }
    }
}
