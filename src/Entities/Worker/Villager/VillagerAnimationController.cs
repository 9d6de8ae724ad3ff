/*
 * Villager animation controller that, after the base setup, gives each of its animators its own
 * random idle_offset float between 0 and 1.
 */
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Systems.AISystem.Enums;
using UnityEngine;
using Zenject;

namespace Game.Entities.Worker.Villager
{
    public class VillagerAnimationController : WorkerAnimationController
    {
        /// <summary>
        /// The hash is computed once per instance, so SetFloat does not look up the parameter name
        /// on each call.
        /// </summary>
        private readonly int _idleOffsetHash = Animator.StringToHash("idle_offset");

        [Inject]
        public VillagerAnimationController(WorkerMovementController workerMovementController, Animator[] animators, 
                                           WorkerAnimatorEventListener animatorEventListener, SignalBus signalBus,
                                           WorkerModel workerModel) :
            base(workerMovementController, animators, animatorEventListener, signalBus, workerModel)
        {
        }
        
        public override void Initialize()
        {
            base.Initialize();
            foreach(var animator in _animators)
            {
                // Random.Range with float bounds includes both ends, so values run from 0 to 1
                // inclusive.
                animator.SetFloat(_idleOffsetHash, Random.Range(0f, 1f));
            }
        }
    }
}
