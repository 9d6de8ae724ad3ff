/*
 * A command that can report whether it is possible and can be executed.
 */
namespace Game.Systems.CommandSystem
{
    public interface ICommand
    {
        bool IsPossible();
        void Execute();
    }
}
