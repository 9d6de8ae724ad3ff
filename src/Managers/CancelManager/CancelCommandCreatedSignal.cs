/*
 * Carries a new CancelCommand that CancelManager appends to its list.
 */
using Game.Systems.CommandSystem;

namespace Game.Managers.CancelManager
{
    public class CancelCommandCreatedSignal
    {
        public CancelCommand CancelCommand;
    }
}
