/*
 * Installs the contents of one selectable resources prefab in its own subcontainer. It binds the
 * UISelectableResources component on the prefab root, the Button found among the prefab's
 * children, and a pool of option buttons under its Buttons child.
 */
using Game.Entities;
using Game.Entities.Enums;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.UI.Interfaces;
using Game.UI.Windows;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.SelectableResources
{
    public class UISelectableResourcesInstaller : Zenject.Installer<UISelectableResourcesInstaller>
    {
        [Inject(Id = "SelectableResourcesButton")]
        public GameObject SelectableResourcesButtonPrefab;

        public override void InstallBindings()
        {
            // The true argument includes inactive children; the binding is supplied only to
            // UISelectableResources.
            Container.Bind<Button>().FromComponentInChildren(true).AsSingle().WhenInjectedInto<UISelectableResources>();
            
            Container.BindInterfacesAndSelfTo<UISelectableResources>().FromNewComponentOn(Container.DefaultParent.gameObject).AsSingle().NonLazy();
            
            // Two option buttons are made up front from the prefab injected under the id
            // SelectableResourcesButton.
            Container.BindMemoryPool<UISelectableResourcesButton, UISelectableResourcesButton.Pool>()
                .WithInitialSize(2)
                .FromComponentInNewPrefab(SelectableResourcesButtonPrefab)
                .UnderTransform(Container.DefaultParent.Find("Buttons")).NonLazy();
        }
    }
}
