/*
 * Sets up the subcontainer for one spell button: it adds UISpellButton to the object at the
 * container's default parent and supplies its constructor arguments. The five Image bindings each
 * find a child image by name after the button is resolved, and together they fill the List<Image>
 * the button receives. The Tutorial rect transform, the first Button found and the two installer
 * values are also bound, each only for injection into UISpellButton.
 */
using System.Linq;
using Game.Managers.SpellManager;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.SpellBar
{
    public class UISpellButtonInstaller : Installer<UISpellButtonInstaller>
    {
        [Inject] public ESpellType SpellType;
        [Inject] public float Value;

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<UISpellButton>().FromNewComponentOn(Container.DefaultParent.gameObject).AsSingle().NonLazy();

            // Indexing [0] throws if no child image has this name, so every prefab must contain
            // it.
            Container.Bind<Image>().FromResolveGetter<UISpellButton>(x => x.GetComponentsInChildren<Image>().Where(y => y.name == "IconOn").ToArray()[0]).AsTransient().WhenInjectedInto<UISpellButton>();
            Container.Bind<Image>().FromResolveGetter<UISpellButton>(x => x.GetComponentsInChildren<Image>().Where(y => y.name == "IconOff").ToArray()[0]).AsTransient().WhenInjectedInto<UISpellButton>();
            Container.Bind<Image>().FromResolveGetter<UISpellButton>(x => x.GetComponentsInChildren<Image>().Where(y => y.name == "IconBackOn").ToArray()[0]).AsTransient().WhenInjectedInto<UISpellButton>();
            Container.Bind<Image>().FromResolveGetter<UISpellButton>(x => x.GetComponentsInChildren<Image>().Where(y => y.name == "IconBackOff").ToArray()[0]).AsTransient().WhenInjectedInto<UISpellButton>();
            Container.Bind<Image>().FromResolveGetter<UISpellButton>(x => x.GetComponentsInChildren<Image>().Where(y => y.name == "Fill").ToArray()[0]).AsTransient().WhenInjectedInto<UISpellButton>();
            Container.Bind<RectTransform>().FromResolveGetter<UISpellButton>(x => x.GetComponentsInChildren<RectTransform>().Where(y => y.name == "Tutorial").ToArray()[0]).AsSingle().WhenInjectedInto<UISpellButton>();
            // Takes the first Button found on the object or its children.
            Container.Bind<Button>().FromResolveGetter<UISpellButton>(x => x.GetComponentInChildren<Button>()).AsSingle().WhenInjectedInto<UISpellButton>();

            Container.BindInstance(SpellType).WhenInjectedInto<UISpellButton>();
            Container.BindInstance(Value).WhenInjectedInto<UISpellButton>();
        }
    }
}
