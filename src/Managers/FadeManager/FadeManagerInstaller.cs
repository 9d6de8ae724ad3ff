/*
 * Registers FadeManager as a non-lazy singleton. It feeds the manager the inspector fade speed and
 * a CanvasGroup from a new instance of the fader prefab.
 */
using System;
using Game.UI.GlobalCanvas;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Managers.FadeManager
{
    [CreateAssetMenu(fileName = "FadeManagerInstaller", menuName = "Installers/FadeManagerInstaller")]
    public class FadeManagerInstaller : ScriptableObjectInstaller<FadeManagerInstaller>
    {
        public int FadeSpeed = 3;

        public GameObject FaderPrefab;

        public override void InstallBindings()
        {
            // The new fader is parented under the child named exactly "Fade" of the resolved
            // UIGlobalCanvas, so that canvas must already be bound.
            Container.Bind<CanvasGroup>().FromComponentInNewPrefab(FaderPrefab)
                .UnderTransform(x => x.Container.Resolve<UIGlobalCanvas>().transform.Find("Fade")).WhenInjectedInto<FadeManager>();
           Container.BindInstance(FadeSpeed).WhenInjectedInto<FadeManager>();

            Container.BindInterfacesAndSelfTo<FadeManager>().AsSingle().NonLazy();
        }
    }
}
