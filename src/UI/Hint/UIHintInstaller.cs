/*
 * Wires one hint prefab instance into its own sub-container. A UIHint component added to the
 * prefab root receives the root's Image, CanvasGroup and RectTransform, plus the Image of the Body
 * child.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Hint
{
    public class UIHintInstaller : Installer<UIHintInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInstance(Container.DefaultParent.GetComponent<Image>()).WithId("Background").WhenInjectedInto(typeof(UIHint));
            // The prefab needs a direct child named Body. Without it, Find returns null and this
            // binding throws.
            Container.BindInstance(Container.DefaultParent.Find("Body").GetComponent<Image>()).WithId("Body").WhenInjectedInto(typeof(UIHint));
            Container.BindInstance(Container.DefaultParent.GetComponent<CanvasGroup>()).WhenInjectedInto(typeof(UIHint));
            Container.BindInstance(Container.DefaultParent.GetComponent<RectTransform>()).WhenInjectedInto(typeof(UIHint));
            Container.BindInterfacesAndSelfTo<UIHint>().FromNewComponentOn(Container.DefaultParent.gameObject).AsSingle();
        }
    }
}
