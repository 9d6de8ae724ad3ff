/*
 * Keeps the gamepad preference, loaded in Initialize and written to the active storage on each
 * set.
 */
using Game.Managers.SaveManager.Interfaces;
using Zenject;

namespace Game.Systems.ControlSettings
{
    public class ControllSettings : IInitializable
    {
        private readonly ISaveManager _saveManager;

        private bool _gamepad;

        public ControllSettings(ISaveManager saveManager)
        {
            _saveManager = saveManager;
        }

        public bool Gamepad
        {
            get => _gamepad;
            set
            {
                _gamepad = value;
                _saveManager.GetActiveStorage()?.SetGamepad(_gamepad);
            }
        }

        public void Initialize()
        {
            // Assigns through the setter, so the loaded value, or the default true when there is
            // no storage, is written back. No Save call follows in this class.
            Gamepad = _saveManager.GetActiveStorage()?.GetGamepad() ?? true;
        }
    }
}
