/*
 * Two-value rating: Good (0) or Bad (1).
 */
namespace Game.Managers.RateManager {
    public enum ERating {
        Good,
        Bad
    }
}
