/*
 * Bonus contract: settings, start, stop and cancel driven by signal objects, an icon, and two time
 * readings. Extending Zenject's ITickable adds a required Tick method.
 */
using Game.Managers.BonusManager.Signals;
using Zenject;

namespace Game.Managers.BonusManager.Interfaces {
    public interface IBonus: ITickable {

        BonusPlayerSettings Settings { get; }
        
        BonusBalanceSettings BalanceSettings { get; }

        void Start(StartBonusSignal type);
        
        void Stop(StopBonusSignal type);

        void Cancel(CancelBonusSignal type);

        string GetBonusIcon ();

        float GetLastTime ();

        float GetNormalLastTime();
    }
}
