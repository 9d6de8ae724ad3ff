/*
 * Slides a worker in a straight line to a fixed point in the XY plane while playing the moving
 * animation. It finishes once the worker is within epsilon of that point, and Stop returns the
 * animation to standing.
 */
using Game.Systems.AISystem.Enums;
using Game.Systems.AISystem.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.Systems.AISystem.Tasks
{
    public class AIDragAndDropTask : AITask
    {
        private Vector3 _targetPosition;
        private float _epsilon;
        private float _speed;
        private float _speedMultiplier;

        private Entities.Worker.WorkerFacade _aiFacade;

        public AIDragAndDropTask(IAIFacade aiFacade, Vector3 targetPosition, float speed, float speedMultiplier, float epsilon = 0.0001f)
        {
            _targetPosition = targetPosition;
            _epsilon = epsilon;
            _speed = speed;
            _speedMultiplier = speedMultiplier;
            // The facade passed here must be a WorkerFacade or this cast throws; Tick moves this
            // stored facade's transform.
            _aiFacade = (Entities.Worker.WorkerFacade) aiFacade;
        }
        
        public override void Start(IAIFacade aiFacade)
        {
            base.Start(aiFacade);
            aiFacade.GetAnimationController().SetState(EAIAnimationState.Moving);
        }

        public override bool Tick(IAIFacade aiFacade)
        {
            var position = _aiFacade.transform.position;
            // Steps at speed times multiplier per second: speed 2, multiplier 1.5 and a 0.02 s
            // frame move the worker 0.06 units. Vector2 drops z, so the next line restores it.
            Vector3 move = Vector2.MoveTowards(position, _targetPosition, _speed * _speedMultiplier * Time.deltaTime);
            move.z = position.z;
            _aiFacade.transform.position = move;
            return Vector2.Distance(aiFacade.GetViewController().GetPosition(), _targetPosition) < _epsilon;
        }

        public override void Stop(IAIFacade aiFacade)
        {
            base.Stop(aiFacade);
            aiFacade.GetAnimationController().SetState(EAIAnimationState.Staying);
        }
        
        public class Factory : PlaceholderFactory<IAIFacade, Vector3, float, float, float, AIDragAndDropTask>
        {
        }
    }
}
