/*
 * Registers PuzzleManager as one eager instance, bound to itself and to its interfaces, so the
 * container calls Dispose and the settings are saved.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.PuzzleManager
{
    [CreateAssetMenu(fileName = "PuzzleManagerInstaller", menuName = "Installers/PuzzleManagerInstaller")]
    public class PuzzleManagerInstaller : ScriptableObjectInstaller<PuzzleManagerInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<global::Game.Managers.PuzzleManager.PuzzleManager>().AsSingle().NonLazy();
        }
    }
}
