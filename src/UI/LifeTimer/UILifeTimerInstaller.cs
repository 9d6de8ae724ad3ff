/*
 * Binds the UILifeTimer already in the scene hierarchy as single and non-lazy, so it is found and
 * injected when the container starts.
 */
using Zenject;
using UnityEngine;

namespace Game.UI.LifeTimer
{
    public class UILifeTimerInstaller : Installer<UILifeTimerInstaller>
    {
        #region Public methods

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<UILifeTimer>()
                .FromComponentInHierarchy()
                .AsSingle().NonLazy();
        }

        #endregion
    }
}
