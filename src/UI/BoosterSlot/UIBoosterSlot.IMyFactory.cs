using Game.Managers.BoosterManager.Interfaces;

namespace Game.UI.BoosterSlot
{
    public partial class UIBoosterSlot
    {
        /// <summary>
        /// What UIBooster needs of either slot factory: Factory and FactoryFail only differ in the
        /// parent their installers give the slots.
        /// </summary>
        public interface IMyFactory
        {
            UIBoosterSlot Create(IBooster booster);
        }
    }
}
