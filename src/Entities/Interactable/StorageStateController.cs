/*
 * A storage that yields resources several times. Each finished interaction lowers Count, and the
 * state advances when Count reaches HalfEmptyCount and again when it reaches zero.
 */
using System.Linq;
using Game.Entities.Interactable.Interfaces;

namespace Game.Entities.Interactable
{
    public class StorageStateController : StateController
    {
        public int HalfEmptyCount = 2;
        public int Count = 5;

        private int _count;

        protected override void Awake()
        {
            // Keeps the two thresholds distinct; with Count 5 and HalfEmptyCount 5, HalfEmptyCount
            // becomes 4.
            if (HalfEmptyCount == Count)
            {
                HalfEmptyCount -= 1;
            }
        }

        public override void OnInteractionFinished(int multiplier = 1)
        {
            Count -= 1;
            base.OnInteractionFinished(multiplier);
            
            SendFsmEvent("ON_RESOURCE_TASK_FINISHED");
            // With Count 5 and HalfEmptyCount 2, the third and fifth interactions advance the
            // state.
            if (Count == 0 || Count == HalfEmptyCount)
            {
                NextState();
            }
        }
        
        public override ResourceStack[] GetGiveResources()
        {
            // Each give stack is copied and then scaled by the remaining Count; for example, Count
            // 3 triples every stack.
            return ((CurrentState as IWinProvider)?.GetGiveResources() ?? new ResourceStack[] { }).Select(x => x.Copy()).Select(x => x = x * Count).ToArray();
        }

        public override void ToEndState()
        {
            Count = 0;
            // Count is zeroed first, then each state is ended and stepped past until IsLastState
            // holds.
            while (!IsLastState())
            {
                (CurrentState as IWinProvider)?.ToEndState();
                NextState();
            }

        }
    }
}
