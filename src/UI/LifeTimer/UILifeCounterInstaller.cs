/*
 * Binds the existing UILifeCounter found at "Safe/LifeCounter" under the UISubCanvas resolved with
 * id "MenuCanvas", as single and non-lazy, so the lookup runs at container startup.
 */
using Game.UI.CoinDisplay;
using Game.UI.SubCanvas;
using Zenject;
using UnityEngine;

namespace Game.UI.LifeTimer
{
    public class UILifeCounterInstaller : MonoInstaller<UICoinDisplayInstaller>
    {
        #region Public methods

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<UILifeCounter>()
                .FromResolveGetter<UISubCanvas, UILifeCounter>("MenuCanvas", x => ((UISubCanvas)x).transform.Find("Safe/LifeCounter").gameObject.GetComponent<UILifeCounter>()).AsSingle()
                .NonLazy();
        }

        #endregion
    }
}
