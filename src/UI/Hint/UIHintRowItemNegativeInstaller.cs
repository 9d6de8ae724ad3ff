/*
 * Adds UIHintRowItemNegative to a negative item prefab. For that component only, binds the first
 * Text and first Image found on the object or its children.
 */
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Hint
{
    public class UIHintRowItemNegativeInstaller : Installer<UIHintRowItemNegativeInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<UIHintRowItemNegative>()
                     .FromNewComponentOn(Container.DefaultParent.gameObject)
                     .AsSingle();
            Container.BindInstance(Container.DefaultParent.gameObject.GetComponentInChildren<Text>()).WhenInjectedInto(typeof(UIHintRowItemNegative));
            Container.BindInstance(Container.DefaultParent.gameObject.GetComponentInChildren<Image>()).WhenInjectedInto(typeof(UIHintRowItemNegative));
        }
    }
}
