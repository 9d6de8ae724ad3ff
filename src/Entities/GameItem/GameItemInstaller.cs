/*
 * Binds the GameItemEntity on this object, with its interfaces such as IGameItem, and adds an
 * InputHandler component. Both steps are virtual, so subclasses can replace them.
 */
using Game.Entities.GameItem.Handler;
using Zenject;

namespace Game.Entities.GameItem
{
    /// <summary>
    /// Дефол инсталлер для всех игровых итемов
    /// </summary>    
    #region GameItemInstaller

    public class GameItemInstaller : MonoInstaller<GameItemInstaller>
    {
        public override void InstallBindings()
        {
            BindGameItem();
            BindInputHandler();
        }

        protected virtual void BindGameItem()
        {
            Container.BindInterfacesAndSelfTo<GameItemEntity>().FromMethod(x => gameObject.GetComponent<GameItemEntity>()).AsSingle();
        }

        protected virtual void BindInputHandler()
        {
            // NonLazy builds the handler at install time rather than on first request, so it
            // subscribes to input right away.
            Container
                .BindInterfacesAndSelfTo<InputHandler>()
                .FromNewComponentOn(gameObject).AsSingle().NonLazy();
        }
    }

    #endregion
}
