/*
 * Keeps the base slot list but stores the fail factory, so its slots come from FactoryFail.
 */
using Game.Managers.BoosterManager;
using Zenject;

namespace Game.UI.BoosterSlot
{
    public class UIBoosterFail : UIBooster
    {
        [Inject]
        public void Construct(UIBoosterSlot.FactoryFail boosterSlotFactory, BoosterManager boosterManager)
        {
            _boosterSlotFactory = boosterSlotFactory;
            _boosterManager = boosterManager;
        }
    }
}
