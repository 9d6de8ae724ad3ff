using UnityEngine;
using Zenject;

namespace Game.Entities.Environment
{
    /// <summary>
    /// Базовый инсталлер для MapEntity обьектов (Деревья, кустарники, цветы, блоки ландшафта)
    /// </summary>
    [DisallowMultipleComponent]
    public class MapEntityInstaller : MonoInstaller<MapEntityInstaller>
    {
        public override void InstallBindings()
        {
            // Resolves the MapEntity already on this object instead of creating one.
            Container.BindInterfacesAndSelfTo<MapEntity>().FromMethod(x => gameObject.GetComponent<MapEntity>()).AsSingle();
        }
    }
}
