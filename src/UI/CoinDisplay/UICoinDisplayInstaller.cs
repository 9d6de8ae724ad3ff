/*
 * Binds the existing UICoinDisplay found at Safe/CoinDisplay under the UISubCanvas with id
 * MenuCanvas, as a single non-lazy instance.
 */
using Game.UI.SubCanvas;
using Zenject;

namespace Game.UI.CoinDisplay
{
    public class UICoinDisplayInstaller :MonoInstaller<UICoinDisplayInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<UICoinDisplay>().
                FromResolveGetter<UISubCanvas, UICoinDisplay>(
                "MenuCanvas", x => x.transform.Find("Safe/CoinDisplay").gameObject.GetComponent<UICoinDisplay>()).AsSingle()
                .NonLazy();
        }
    }
}
