/*
 * For UIHintRowItem only, binds the first Text and first Image on a row item prefab instance,
 * searching the root and then its children. It then adds that component to the root.
 */
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Hint
{
    public class UIHintRowItemInstaller : Installer<UIHintRowItemInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInstance(Container.DefaultParent.gameObject.GetComponentInChildren<Text>()).WhenInjectedInto(typeof(UIHintRowItem));
            Container.BindInstance(Container.DefaultParent.gameObject.GetComponentInChildren<Image>()).WhenInjectedInto(typeof(UIHintRowItem));

            Container.BindInterfacesAndSelfTo<UIHintRowItem>()
                     .FromNewComponentOn(Container.DefaultParent.gameObject)
                     .AsSingle()
                     .NonLazy();
        }
    }
}
