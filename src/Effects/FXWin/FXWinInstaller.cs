/*
 * Binds the injected win animation duration as a float instance so FXWin's constructor can receive
 * it. It also binds FXWin as a non-lazy singleton.
 */
using UnityEngine;
using Zenject;

namespace Game.Effects.FXWin
{
    public class FXWinInstaller : Installer<FXWinInstaller>
    {
        [Inject] public float WinAnimationTime;

        public override void InstallBindings()
        {
            Container.BindInstance(WinAnimationTime);
            Container.BindInterfacesAndSelfTo<FXWin>().AsSingle().NonLazy();
        }
    }
}
