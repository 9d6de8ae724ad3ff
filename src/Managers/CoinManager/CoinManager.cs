/*
 * Keeps the player's coin balance in memory, loading it from the active save storage in Initialize
 * and writing it back after every change. Decrease and both Increase overloads update the count,
 * save it, and fire CoinsUpdatedSignal so listeners see the new total. Initialize must run before
 * the other calls, or the balance starts at zero.
 */
using System;
using Game.Entities.Enums;
using Game.Managers.CoinManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using ModestTree;
using UnityEngine;
using Zenject;

namespace Game.Managers.CoinManager
{
    public class CoinManager: IInitializable, IDisposable
    {
        private readonly int _coinsPerLevel;
        private readonly ISaveManager _saveManager;
        private readonly int _startCoinsValue;
        private readonly SignalBus _signalBus;

        private int _currentCount;

        public CoinManager(ISaveManager saveManager, SignalBus signalBus, [Inject(Id = "StartCoinsValue")] int startCoinsValue, [Inject(Id = "CoinsPerLevel")] int coinsPerLevel)
        {
            _saveManager     = saveManager;
            _signalBus       = signalBus;
            _startCoinsValue = startCoinsValue;
            _coinsPerLevel   = coinsPerLevel;
        }

        public void Dispose()
        {
        }

        public void Initialize()
        {
            // The configured start value is passed into the storage read, and whatever that read
            // returns replaces the in-memory balance.
            _currentCount = _saveManager.GetActiveStorage().GetCoinCount(_startCoinsValue);
        }

        public bool HasCount(int count)
        {
            return _currentCount >= count;
        }

        public void Decrease(int count)
        {
            // HasCount makes the same comparison, so checking it first keeps this assertion from
            // failing.
            Assert.That(_currentCount >= count, "Trying to set negative coins count.");

            _currentCount -= count;

            _saveManager.GetActiveStorage().SetCoinCount(_currentCount);

            _signalBus?.Fire(new CoinsUpdatedSignal { Count = _currentCount });
        }

        public void Increase(int count, bool fireSignal = true)
        {
            _currentCount += count;

            _saveManager.GetActiveStorage().SetCoinCount(_currentCount);

            // Passing false still saves the new total but sends no notification.
            if (fireSignal)
            {
                _signalBus?.Fire(new CoinsUpdatedSignal { Count = _currentCount });
            }
        }

        public void Increase(EStar stars)
        {
            Increase(_coinsPerLevel);
        }

        public int GetCount()
        {
            return _currentCount;
        }

        public int GetCoinsPerLevel()
        {
            return _coinsPerLevel;
        }
    }
}
