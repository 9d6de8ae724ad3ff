/*
 * Adds UIHintRowItemMixed to a mixed item prefab. For it, binds the first Image in the object and
 * the Text under each child named First and Second, tagged with matching ids. Both children must
 * exist, since Find returns null for a missing one.
 */
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Hint
{
    public class UIHintRowItemMixedInstaller : Installer<UIHintRowItemMixedInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<UIHintRowItemMixed>()
                     .FromNewComponentOn(Container.DefaultParent.gameObject)
                     .AsSingle();
            Container.BindInstance(Container.DefaultParent.gameObject.GetComponentInChildren<Image>()).WhenInjectedInto(typeof(UIHintRowItemMixed));
            Container.BindInstance(Container.DefaultParent.transform.Find("First").GetComponentInChildren<Text>()).WithId("First").WhenInjectedInto(typeof(UIHintRowItemMixed));
            Container.BindInstance(Container.DefaultParent.transform.Find("Second").GetComponentInChildren<Text>()).WithId("Second").WhenInjectedInto(typeof(UIHintRowItemMixed));
        }
    }
}
