/*
 * Game state that loads the scene named cabinet when entered, as long as the scene manager reports
 * it is initialized; otherwise entering it changes nothing.
 */
using Zenject;

namespace Game.Managers.GameManager.States
{
    public class CabinetState : GameStateEntity
    {
        private readonly SceneManager.SceneManager _sceneManager;

        public CabinetState(SceneManager.SceneManager sceneManager)
        {
            _sceneManager = sceneManager;
        }

        public override void Start()
        {
            if (_sceneManager.IsInitialized())
            {
                _sceneManager.SwitchScene("cabinet", null);
            }
        }

        public class Factory : PlaceholderFactory<CabinetState>
        {

        }
    }
}
