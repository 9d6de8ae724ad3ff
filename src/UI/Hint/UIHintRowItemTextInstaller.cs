/*
 * Adds a single UIHintRowItemText to the subcontainer's default parent GameObject and injects into
 * it, and only into it, the first Text found on that object or its children.
 */
using Zenject;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Hint
{
    public class UIHintRowItemTextInstaller : Installer<UIHintRowItemTextInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<UIHintRowItemText>().FromNewComponentOn(Container.DefaultParent.gameObject).AsSingle();
            Container.BindInstance(Container.DefaultParent.gameObject.GetComponentInChildren<Text>()).WhenInjectedInto<UIHintRowItemText>();
        }
    }
}
