/*
 * Signal payload that names a developer-mode command for its listeners.
 */
namespace Game.Helpers.DevModeManager 
{
    public class DevModeCommandSignal
    {
        public enum ECommand
        {
            Win,
            Lost,
            Bonuses,
            Restart
        }
        public ECommand Command;
    }
}
