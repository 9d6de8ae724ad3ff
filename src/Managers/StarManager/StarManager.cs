/*
 * Keeps the player's star count in memory, loaded from the active save storage in Initialize.
 * Increase and Decrease write each new count back to storage and fire StarsUpdatedSignal with it.
 * The appear count is a separate stored value, which FlushAppearQueue sets to the current count.
 */
using System;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.StarManager.Signals;
using ModestTree;
using Zenject;

namespace Game.Managers.StarManager
{
    public class StarManager : IInitializable, IDisposable
    {
        private readonly ISaveManager _saveManager;
        private readonly SignalBus _signalBus;

        private int _currentCount;
        private readonly int _maxCountStar;

        public StarManager(ISaveManager saveManager, SignalBus signalBus, [Inject(Id = "MaxCountStar")] int maxCountStar)
        {
            _maxCountStar = maxCountStar;
            _saveManager = saveManager;
            _signalBus = signalBus;
        }

        public void Dispose()
        {
        }

        public void Initialize()
        {
            _currentCount = _saveManager.GetActiveStorage().GetStarCount();
        }

        public bool HasCount(int count)
        {
            return _currentCount >= count;
        }

        public void Decrease(int count)
        {
            // Spending more than is held fails the assertion; HasCount lets callers check first.
            Assert.That(_currentCount >= count, "Trying to set negative coins count.");
            _currentCount -= count;

            _saveManager.GetActiveStorage().SetStarCount(_currentCount);

            _signalBus?.Fire(new StarsUpdatedSignal {Count = _currentCount});
        }    
        
        public void Increase(int count)
        {
            // There is no upper clamp, so the count can pass GetMaxCount.
            _currentCount += count;

            _saveManager.GetActiveStorage().SetStarCount(_currentCount);
            
            _signalBus?.Fire(new StarsUpdatedSignal {Count = _currentCount});
        }

        public int GetCount()
        {
            return _currentCount;
        }

        public int GetMaxCount()
        {
            return _maxCountStar;
        }  
        
        public int GetAppearQueue()
        {
            // Reads 0 when there is no active storage.
            return _saveManager.GetActiveStorage()?.GetStarAppearCount() ?? 0;
        }

        public void FlushAppearQueue()
        {
            _saveManager.GetActiveStorage()?.SetStarAppearCount(_currentCount);
        }
    }
}
