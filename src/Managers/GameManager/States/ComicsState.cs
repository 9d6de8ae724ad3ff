/*
 * Game state that loads the comics scene matching the comics index saved in the active storage; it
 * has no per-frame work and no cleanup.
 */
using Game.Managers.MusicManager;
using Game.Managers.SaveManager.Interfaces;
using Zenject;

namespace Game.Managers.GameManager.States
{
    public class ComicsState : GameStateEntity
    {
        private readonly SceneManager.SceneManager _sceneManager;
        private readonly ISaveManager _saveManager;
        private readonly MusicManager.MusicManager _musicManager;

        public ComicsState(SceneManager.SceneManager sceneManager, ISaveManager saveManager, MusicManager.MusicManager musicManager)
        {
            _saveManager = saveManager;
            _sceneManager = sceneManager;
            _musicManager = musicManager;
        }

        public override void Start()
        {
            if (_sceneManager.IsInitialized())
            {
                // The scene name is built from the stored index, so an index of 2 loads comics_2.
                // If the scene manager is not initialized, no scene is loaded.
                int currentComics = _saveManager.GetActiveStorage().GetCurrentComics();
                _sceneManager.SwitchScene($"comics_{currentComics}", null);
            }
        }

        public override void Tick()
        {

        }

        public override void Dispose()
        {

        }

        public class Factory : PlaceholderFactory<ComicsState>
        {

        }
    }
}
