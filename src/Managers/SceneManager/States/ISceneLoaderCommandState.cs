/*
 * One step of scene loading: Start begins it, Tick advances it, and IsComplete reports when it is
 * done.
 */
namespace Game.Managers.SceneManager.States
{
    public interface ISceneLoaderCommandState
    {
        void Start();
        bool IsComplete();
        void Tick();
    }
}
