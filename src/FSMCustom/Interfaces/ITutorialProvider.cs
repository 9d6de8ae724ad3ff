/*
 * Accepts any number of option arguments; a call with none passes an empty array.
 */
namespace Game.FSMCustom.Interfaces
{
    public interface ITutorialProvider
    {
        void SetOption(params object[] args);
    }
}
