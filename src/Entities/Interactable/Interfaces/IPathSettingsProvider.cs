/*
 * Supplies a PathSettings object on request.
 */
using Game.Entities.Settings;

namespace Game.Entities.Interactable.Interfaces {
    public interface IPathSettingsProvider {
        PathSettings GetPathSettings();
    }
}
