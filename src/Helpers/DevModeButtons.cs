/*
 * Two dev-mode buttons: hints and tutors, and dev mode.
 */
namespace Game.Helpers {
    public enum DevModeButtons {
        HintsAndTutors,
        DevMode,
    }
}
