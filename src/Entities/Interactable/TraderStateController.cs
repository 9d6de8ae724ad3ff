/*
 * Limits a trader to a countdown of trades. Consumed resources are scaled by the trades left, and
 * each finished interaction or forced decrease counts one down. Reaching zero either advances the
 * state or detaches the trader from the path.
 */
using DG.Tweening;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.States;
using Game.Managers.PathFinding;
using Game.UI.Hint;
using Zenject;

namespace Game.Entities.Interactable
{
    public class TraderStateController : StateController
    {
        public bool SwitchToNextStateAfterFinish = false;
        public int CountTrading = 3;

        public override ResourceStack[] GetAllConsumedResources()
        {
            var resources = base.GetAllConsumedResources();
            // Scales each stack by the remaining trades; for example, 2 per trade with 3 trades
            // left reports 6.
            foreach (var resourceStack in resources)
            {
                resourceStack.ResourceCount *= CountTrading;
            }

            return resources;
        }

        public override void OnInteractionFinished(int multiplier = 1)
        {
            // The count drops before the base call, and the zero branch runs only on the step that
            // lands exactly on 0.
            CountTrading--;
            base.OnInteractionFinished(multiplier);
            
            if (CountTrading == 0)
            { 
                if(SwitchToNextStateAfterFinish)
                    NextState();
                else
                    DetachFromPath();
            }
        }

        public override void OnHintShown(UIHint hint)
        {
            if (CountTrading > 0)
            {
                base.OnHintShown(hint);
            }
            else
            {
                hint.FadeVeryFastOut(delegate { });
            }
        }

        public override bool IsInteractableOrWorking()
        {
            return base.IsInteractableOrWorking() && IsAvailable();
        }

        public void ForceDecreaseCount()
        {
            // Counts down only when no task targets this trader. It repeats the zero branch of
            // OnInteractionFinished but skips that method's base call.
            if (_taskManager.GetTaskForTarget(this) == null)
            {
                CountTrading--;
                if (CountTrading == 0)
                {
                    if(SwitchToNextStateAfterFinish)
                        NextState();
                    else
                        DetachFromPath();
                }
            }
        }
    }
}
