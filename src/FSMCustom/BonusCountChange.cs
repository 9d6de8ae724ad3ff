/*
 * Tops up one bonus type to the target Count when the state is entered, then finishes. The bonus
 * manager arrives through SetOption at argument index 6.
 */
using Game.FSMCustom.Interfaces;
using Game.Managers.BonusManager;
using Game.Managers.BonusManager.Interfaces;
using HutongGames.PlayMaker;

namespace Game.FSMCustom 
{
    public class BonusCountChange : FsmStateAction, ITutorialProvider
    {
        public BonusType BonusType;
        public FsmInt Count;
        
        private BonusManager _bonusManager;

        public override void OnEnter()
        {
            base.OnEnter();
            var currentCount = _bonusManager.GetBonus(BonusType).Settings.CountBonus;
            // Only raises the stock: with 2 held and Count 5 it adds 3, while with 7 held nothing
            // changes.
            if (Count.Value - currentCount > 0)
            {
                _bonusManager.IncreaseBonusCount(BonusType, Count.Value - currentCount);
            }
            Finish();
        }
        public void SetOption(params object[] args)
        {
            _bonusManager = (BonusManager)args[6];
        }
    }
}
