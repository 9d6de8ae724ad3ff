/*
 * Binds the time display and its parts to components added at runtime onto named children of the
 * game canvas. UITimeDisplay is created on "VerticalScalarCanvas/Safe/TimeDisplay", and every
 * other part is found by its child name under it. Those names must therefore exist in the
 * hierarchy, or the lookup returns null and the binding throws.
 */
using Game.UI.GameCanvas;
using Game.UI.TimeDisplay.Star;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.TimeDisplay
{
    public class UITimeDisplayInstaller : Installer<UITimeDisplayInstaller>
    {
        public override void InstallBindings()
        {
            this.Container.Bind<UITimeDisplay>().FromNewComponentOn(x => x.Container.Resolve<UIGameCanvas>().transform.Find("VerticalScalarCanvas/Safe/TimeDisplay").gameObject).AsSingle().NonLazy();
            this.Container.Bind<UITimeProgressBar>().FromNewComponentOn(x => x.Container.Resolve<UITimeDisplay>().transform.Find("ProgressBar").gameObject).AsSingle().Lazy();
            this.Container.Bind<UITimer>().FromNewComponentOn(x => x.Container.Resolve<UITimeDisplay>().transform.Find("Timer").gameObject).AsSingle().Lazy();
            // NonLazy bindings are built when the container starts. The lazy ones are built at
            // that point too, because UITimeDisplay's Construct asks for them.
            this.Container.Bind<UIArrow>().FromNewComponentOn(x => x.Container.Resolve<UITimeDisplay>().transform.Find("Arrow").gameObject).AsSingle().NonLazy();
            this.Container.Bind<UITimeGoldStarIcon>().FromNewComponentOn(x => x.Container.Resolve<UITimeDisplay>().transform.Find("GoldStar").gameObject).AsSingle();
            this.Container.Bind<UITimeSilverStarIcon>().FromNewComponentOn(x => x.Container.Resolve<UITimeDisplay>().transform.Find("SilverStar").gameObject).AsSingle();
            this.Container.Bind<UITimeBronzeStarIcon>().FromNewComponentOn(x => x.Container.Resolve<UITimeDisplay>().transform.Find("BronzeStar").gameObject).AsSingle();
            // WhenInjectedInto limits each getter to its owner: the bar receives the Image on its
            // own GameObject, and the timer receives the Text on its own GameObject.
            this.Container.Bind<Image>().FromResolveGetter<UITimeProgressBar>(x => x.GetComponent<Image>()).AsSingle().WhenInjectedInto<UITimeProgressBar>();
            this.Container.Bind<Text>().FromResolveGetter<UITimer>(x => x.GetComponent<Text>()).AsSingle().WhenInjectedInto<UITimer>();
        }
    }
}
