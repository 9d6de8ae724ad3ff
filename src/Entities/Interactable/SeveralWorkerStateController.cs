/*
 * Forwards worker placement and worker handling queries to the current state when it implements
 * the matching interface. Otherwise it falls back to the object's own position, a count of zero or
 * null. Resources given are gathered from every state that is an IWinProvider, with each stack
 * passed through Copy. ToEndState walks the states to the end.
 */
using System.Linq;
using Game.Entities.Interactable.Interfaces;
using Game.Managers.BonusManager;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BonusManager.Signals;
using Game.Managers.WorkerManager;
using UnityEngine;

namespace Game.Entities.Interactable
{
    public class SeveralWorkerStateController : StateController, IWorkerPositionProvider, IWorkerHandlerProvider
    {
        public override void OnInteractionFinished(int multiplier = 1)
        {
            base.OnInteractionFinished(multiplier);
            // A finished interaction always advances the state before the hammer bonus is told to
            // update.
            NextState();
            this._signalBus?.Fire(new UpdateBonusSignal {BonusType = BonusType.MultifunctionalHammer});
        }

        public Vector3 GetWorkerPosition(int number)
        {
            return (CurrentState as IWorkerPositionProvider)?.GetWorkerPosition(number) ?? transform.position;
        }

        public Vector3 GetWorkerPosition(IWorker worker)
        {
            return (CurrentState as IWorkerPositionProvider)?.GetWorkerPosition(worker) ?? transform.position;
        }

        public Vector3[] GetWorkerPositions()
        {
            return (CurrentState as IWorkerPositionProvider)?.GetWorkerPositions() ?? new[]
            {
                transform.position,
                transform.position,
                transform.position
            };
        }

        public int GetCurrentWorkerCount()
        {
            return (CurrentState as IWorkerHandlerProvider)?.GetCurrentWorkerCount() ?? 0;
        }

        public IWorker GetWorker()
        {
            return (CurrentState as IWorkerHandlerProvider)?.GetWorker() ?? null;
        }

        public Vector3 GetWorkerSpawnPosition()
        {
            return (CurrentState as IWorkerHandlerProvider)?.GetWorkerSpawnPosition() ?? transform.position;
        }

        public override ResourceStack[] GetGiveResources()
        {
            return States.SelectMany(x => (x as IWinProvider)?.GetGiveResources() ?? new ResourceStack[] { })
                .Select(x => x.Copy()).ToArray();
        }

        public override void ToEndState()
        {
            
            // Each state before the last gets its ToEndState before advancing. The last state's
            // ToEndState is not called, and one more NextState is issued after reaching it.
            while(!IsLastState())
            {
                (CurrentState as IWinProvider)?.ToEndState();
                NextState();
            }
            NextState();
        }
    }
}
