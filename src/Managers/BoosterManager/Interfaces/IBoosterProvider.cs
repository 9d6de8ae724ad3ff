/*
 * Reports an applied BoosterType together with any extra arguments passed through params.
 */
namespace Game.Managers.BoosterManager.Interfaces {
    public interface IBoosterProvider {

        void AppliedBooster(BoosterType boosterType, params object[] args);

    }
}
