/*
 * Creates the dialogue window from DialogueWindowPrefab under the global canvas's "Windows" child
 * as one eagerly built instance. It also supplies that window's DialogueText from the prefab's
 * children, and only to DialogueWindow.
 */
using Game.UI.GlobalCanvas;
using Zenject;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Game.UI.Windows.DialogueWindow
{
    public class DialogueWindowInstaller : Installer<DialogueWindowInstaller>
    {
        [Inject] public GameObject DialogueWindowPrefab;

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<DialogueText>().FromComponentsInChildren().WhenInjectedInto<Windows.DialogueWindow.DialogueWindow>();
            // NonLazy builds the window at container startup, which lets Construct register it
            // with the WindowManager before anything asks for it.
            Container.BindInterfacesAndSelfTo<DialogueWindow>().FromComponentInNewPrefab(DialogueWindowPrefab).UnderTransform((x) => x.Container.Resolve<UIGlobalCanvas>().transform.Find("Windows")).AsSingle().NonLazy();
        }
    }
}
