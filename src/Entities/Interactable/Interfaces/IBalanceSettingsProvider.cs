/*
 * Contract for supplying a BalanceSettings object on request.
 */
using Game.Entities.Settings;

namespace Game.Entities.Interactable.Interfaces {
    public interface IBalanceSettingsProvider {
        BalanceSettings GetBalanceSettings();

    }
}
