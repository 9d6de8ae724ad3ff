/*
 * ScaleSettings numbers 1 to 3 differ from the ScaleParamState constants of the same names; for
 * example, Big is 2 in the enum but 1f as a constant.
 */
namespace Game.Entities.Settings {
    public enum ScaleSettings {
        Normal = 1,
        Big = 2,
        Biggest = 3,

    }

    public struct ScaleParamState {
        public const float Normal = 0.8f;
        public const float Big = 1f;
        public const float Biggest = 2f;

    }
}
