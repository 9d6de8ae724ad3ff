/*
 * Adds the UIHintRow component to a row prefab instance. It supplies the first Text found on the
 * object or its children, which the row uses as its header.
 */
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Hint
{
    public class UIHintRowInstaller : Installer<UIHintRowInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<UIHintRow>()
                     .FromNewComponentOn(Container.DefaultParent.gameObject)
                     .AsSingle();
            Container.BindInstance(Container.DefaultParent.gameObject.GetComponentInChildren<Text>());
        }
    }
}
