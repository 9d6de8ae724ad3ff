/*
 * Serializable bonus kinds, from Acceleration through CancelTask.
 */
namespace Game.Managers.BonusManager.Interfaces {
    [System.Serializable]
    public enum BonusType {
        Acceleration,
        QuickResourceRecovery,
        MultifunctionalHammer,
        CancelTask
    }
}
