/*
 * Scriptable-object installer for the tap countdown bars. It declares the four tap signals, binds
 * RoundBarManager as a singleton that reacts to them, and builds the pool of RoundBar objects from
 * the assigned prefab.
 */
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.UI.GameCanvas;
using Game.UI.Interfaces;
using Game.UI.RoundBar.Signals;
using Game.UI.Windows;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.RoundBar
{
    [CreateAssetMenu(fileName = "RoundBarInstaller", menuName = "Installers/RoundBarInstaller")]
    public class RoundBarInstaller : ScriptableObjectInstaller<RoundBarInstaller>
    {
        public GameObject InteractionBarPrefab;

        public override void InstallBindings()
        {
            // Producing
            Container.DeclareSignal<RestoreableTapStartSignal>();
            Container.DeclareSignal<RestoreableTapStopSignal>();
            Container.DeclareSignal<RestoreableTapHideSignal>();
            Container.DeclareSignal<RestoreableTapSpeedChangedSignal>();
            Container.BindInterfacesAndSelfTo<RoundBarManager>().AsSingle().NonLazy();
            
            // Five bars are made up front from InteractionBarPrefab, each named RoundBar and
            // parented under the canvas child called RoundBar.
            Container.BindMemoryPool<RoundBar, RoundBar.Pool>()
                .WithInitialSize(5)
                .FromComponentInNewPrefab(InteractionBarPrefab)
                .WithGameObjectName("RoundBar")
                .UnderTransform(x => x.Container.Resolve<UIGameCanvas>().transform.Find("RoundBar")).NonLazy();
        }
    }
}
