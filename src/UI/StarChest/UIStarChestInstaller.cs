/*
 * Resolves the UIStarChest at Safe/StarChest under the sub-canvas bound as "MenuCanvas", and binds
 * it as a non-lazy singleton under its own type and interfaces.
 */
using Game.UI.SubCanvas;
using UnityEngine;
using Zenject;

namespace Game.UI.StarChest
{
    public class UIStarChestInstaller : MonoInstaller<UIStarChestInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<UIStarChest>().FromResolveGetter<UISubCanvas, UIStarChest>("MenuCanvas",
                x => x.transform.Find("Safe/StarChest").gameObject.GetComponent<UIStarChest>()).AsSingle().NonLazy();
        }
    }
}
