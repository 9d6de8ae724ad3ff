/*
 * Fills the inspector-assigned goal slots in order, showing one per goal and hiding the rest.
 */
using System.Collections.Generic;
using Game.Managers.GoalManager.Interfaces;
using UnityEngine;

namespace Game.UI.Windows.BriefingWindow.Components
{
    public class BrifingGoals : MonoBehaviour
    {
        [SerializeField] 
        private List<BrifingGoalSlot> _slots;

        public void SetNewGoals(List<IGoal> goals)
        {
            // Every slot is hidden first so that leftovers from a longer previous goal list do not
            // stay visible.
            _slots.ForEach(x => x.gameObject.SetActive(false));
            
            // Goal i goes to slot i, so the list must not hold more goals than there are slots.
            for (int i = 0; i < goals.Count; i++)
            {
                _slots[i].gameObject.SetActive(true);
                _slots[i]?.SetGoal(goals[i]);
            }
        }
    }
}
