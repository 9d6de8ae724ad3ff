/*
 * Answers whether a spell may be cast now: AdditionalWorker is unavailable while its extra worker
 * exists, and every other type is always available.
 */
namespace Game.Managers.SpellManager
{
    public class SpellAviabilityHandler
    {
        private readonly SpellAdditionalWorkerHandler _additionalWorkerHandler;
        private readonly SpellBonusResourcesHandler _bonusResourcesHandler;

        public SpellAviabilityHandler(SpellAdditionalWorkerHandler additionalWorkerHandler, SpellBonusResourcesHandler bonusResourcesHandler)
        {
            _additionalWorkerHandler = additionalWorkerHandler;
            _bonusResourcesHandler = bonusResourcesHandler;
        }

        public bool CheckSpellAviability(ESpellType eSpellType)
        {
            return eSpellType == ESpellType.AdditionalWorker ? _additionalWorkerHandler.IsAviability() : true;
        }
    }
}
