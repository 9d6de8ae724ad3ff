/*
 * A move to a position with the move type fixed at 1, so callers supply only the target and
 * inclusive flag.
 */
using Zenject;

namespace Game.Systems.AISystem.Tasks
{
    public class AIMoveToPositionWithBagTask : AIMoveToPositionTask
    {
        public AIMoveToPositionWithBagTask(UnityEngine.Vector3 target, bool inclusive) : base(target, 1, inclusive)
        {
        }
            
        public new class Factory : PlaceholderFactory<UnityEngine.Vector3, bool, AIMoveToPositionWithBagTask>
        {
        }
    }
}
