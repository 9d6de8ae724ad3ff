/*
 * Binds the chest component found at Safe/LevelChest under the UISubCanvas with identifier
 * MenuCanvas as a non-lazy singleton under its type and interfaces, so Zenject calls its
 * Initialize.
 */
using Game.UI.SubCanvas;
using Zenject;

namespace Game.UI.LevelChest
{
    public class UILevelChestInstaller : MonoInstaller<UILevelChestInstaller>
    {
        public override void InstallBindings()
        {
            Container
                .BindInterfacesAndSelfTo<UILevelChest>()
                .FromResolveGetter<UISubCanvas, UILevelChest>("MenuCanvas",
                    x => x.transform.Find("Safe/LevelChest").gameObject.GetComponent<UILevelChest>())
                .AsSingle()
                .NonLazy();
        }
    }
}
