/*
 * A state whose Jump override does nothing, so it cannot jump.
 */
namespace Game.Entities.Interactable.States
{
    public class DinosaurHungryState : BaseState
    {
        public override void Jump()
        {
        }
    }
}
