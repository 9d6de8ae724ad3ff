/*
 * Data-free event type with only an empty constructor, so its type is the whole message.
 */
namespace Game.Managers.ResourceManager
{
    public class ResourceChangedSignal
    {
        #region Constructors

        public ResourceChangedSignal() {}

        #endregion
    }
}
