/*
 * A coroutine that plays a building-upgrade effect. A Build icon grows and shrinks at the world
 * origin, then flies along a curve to the building. After that, the building shows dust and jumps
 * four times. An FXUpgradeBuildingSignal with status Running is fired before the jumping and one
 * with Finished after it; both carry the same Task. The caller's callback runs last, after the
 * dust is hidden.
 */
using System;
using System.Collections;
using DG.Tweening;
using Game.Effects.FXDropResources;
using Game.Entities;
using Game.Entities.Interactable;
using Game.Entities.Interactable.States;
using Game.Managers.BoosterManager.Signals;
using Game.Managers.BuildingManager.Interfaces;
using Game.Managers.InteractableManager;
using Game.Managers.TaskManager;
using Game.UI.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.Effects.FXUpgradeBuilding
{
    public class FXUpgradeBuilding
    {
        private readonly FXDroppableResource.Pool _resourcePool;
        private readonly Game.Effects.FXDust.FXDustManager _fxDustManager;
        private readonly IUIIconLocator _uiIconLocator;
        private readonly SignalBus _signalBus;

        public FXUpgradeBuilding(FXDroppableResource.Pool resourcePool,
            IUIIconLocator uiIconLocator,
            SignalBus signalBus, Game.Effects.FXDust.FXDustManager fxDustManager)
        {
            _resourcePool = resourcePool;
            _uiIconLocator = uiIconLocator;
            _signalBus = signalBus;
            _fxDustManager = fxDustManager;
        }

        public IEnumerator Show(IBuilding provider, Action callbackAction)
        {
            var build = _resourcePool.Spawn(Vector3.zero, new ResourceStack(), FXDroppableResource.EType.Mixed);
            // The icon arrives asynchronously, so its sprite may be set after the animation has
            // already started.
            _uiIconLocator.GetIconToStringAsync("Build", x => build.GetImage().sprite = x);

            // A Task with a single empty resource stack. Here it is used only as the payload of
            // the two signals.
            var task = new Task(provider as ITaskTarget,
                new[]
                {
                    new ResourceStack()
                }, 2f, false, ETaskType.Sync);
            bool isFinished = false;
            
            // Timeline: scale to 5 over 0.5 s, back to 1 over 0.5 s, then a 1 s path. The icon
            // reaches the building about 2 s after Show starts.
            DOTween.Sequence()
                .Append(build.transform.DOScale(Vector3.one * 5f, .5f))
                .Append(build.transform.DOScale(Vector3.one * 1f, .5f))
                .Append(build.transform.DOPath(
                    new[]
                    {
                        Vector3.zero, 
                        (Vector3.zero + provider.GetGameObject().transform.position) / 2f + UnityEngine.Random.insideUnitSphere * 3f,
                        provider.GetGameObject().transform.position
                    }, 1f, PathType.CatmullRom, PathMode.Full3D, 10))
                .OnComplete(() =>
                {
                    _resourcePool.Despawn(build);
                    _signalBus.Fire(new FXUpgradeBuildingSignal {Task = task, Status = ETaskStatus.Running});
                    isFinished = true;
                });
            
            // Suspends until OnComplete has despawned the icon and fired the Running signal.
            yield return new WaitWhile(() => !isFinished);
            
            _fxDustManager.Show(provider.GetGameObject());
            // Jumping only happens when the building is a StateController whose current state is a
            // BaseState. Otherwise the loop still waits 4 × 0.5 = 2 s without jumping.
            var jumping = (provider as StateController)?.CurrentState as BaseState;
            for (int i = 4; i > 0; i--)
            {
                jumping?.Jump();
                yield return new WaitForSeconds(0.5f);
            }
            _fxDustManager.Hide(provider.GetGameObject());
            
            _signalBus.Fire(new FXUpgradeBuildingSignal {Task = task, Status = ETaskStatus.Finished});
            callbackAction.Invoke();
        }
    }
    
    /// <summary>
    /// Binds the upgrade effect as a non-lazy singleton so it can be injected where needed.
    /// </summary>
    public class FXUpgradeBuildingInstaller : Installer<FXUpgradeBuildingInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<FXUpgradeBuilding>().AsSingle().NonLazy();
        }
    }
}
