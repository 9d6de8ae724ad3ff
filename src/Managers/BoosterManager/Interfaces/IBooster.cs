/*
 * Booster contract: player and balance settings, apply, select and unselect, and an icon string.
 */
namespace Game.Managers.BoosterManager.Interfaces {
    public interface IBooster {
        BoosterPlayerSettings Settings { get; }
        
        BoosterBalanceSettings BalanceSettings { get; }

        void Apply ();
        
        void Select();
        
        void Unselect();

        string GetBoosterIcon ();

    }
}
