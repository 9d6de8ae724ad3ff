/*
 * Shows one chapter cover as locked or unlocked, based on the player's completed level count.
 * Construct counts completed bonus levels once, from FirstBonusLevel through LastBonusLevel
 * inclusive, and then evaluates the lock. That count is never refreshed. Each DevModeChangedSignal
 * or UpdateAllChaptersSignal re-evaluates the lock with the current completed total but the
 * original bonus count.
 */
using Game.Helpers.DevModeManager;
using Game.Helpers.Signals;
using Game.Managers.GameManager;
using Game.Managers.LevelCompletedManager;
using Game.Managers.LevelSettingsManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.ChapterContainer
{
	public class ChapterCover : MonoBehaviour
	{
		public int Number;
		public Image Cover;
		public Image Lock;
		private LevelCompletedManager _completedManager;
		private int _completedBonusLevelsCount;
		private DevModeManager _devModeManager;
		private GameManager _gameManager;
		private ISaveManager _saveManager;
		private SignalBus _signalBus;

		[Inject]
		public void Construct(ISaveManager saveManager, LevelCompletedManager completedManager, GameManager gameManager,
			DevModeManager devModeManager, SignalBus signalBus, LevelCompletedManager levelCompletedManager)
		{
			_signalBus = signalBus;
			_devModeManager = devModeManager;
			_gameManager = gameManager;
			_saveManager = saveManager;
			_completedManager = completedManager;
			_signalBus.Subscribe<DevModeChangedSignal>(OnDevModeChanged);
			_signalBus.Subscribe<UpdateAllChaptersSignal>(OnDevModeChanged);

			var levelId = _saveManager.GetActiveStorageReference().DisplayName;
			for (var i = _gameManager.GetGameSettings().FirstBonusLevel;
				i < _gameManager.GetGameSettings().LastBonusLevel + 1;
				i++)
			{
				if (levelCompletedManager.CheckCompliteLevel(levelId, i))
				{
					_completedBonusLevelsCount++;
				}
			}
			
			// When the saved current chapter is 4, the bonus count is zeroed, so no bonus levels
			// are subtracted for this cover.
			if (_saveManager.GetActiveStorage().GetCurrentChapter() == 4)
			{
				_completedBonusLevelsCount = 0;
			}

			// This first call runs after the bonus count above is gathered, so it sees the final count.
			OnDevModeChanged();
		}

		/// <summary>
		/// Both the dev mode and UpdateAllChaptersSignal subscriptions are removed here.
		/// </summary>
		public void OnDestroy()
		{
			// The null-conditional skips unsubscribing when Construct never ran and the signal bus
			// was never set.
			_signalBus?.TryUnsubscribe<DevModeChangedSignal>(OnDevModeChanged);
			_signalBus?.TryUnsubscribe<UpdateAllChaptersSignal>(OnDevModeChanged);
		}

		private void OnDevModeChanged()
        {
            var chapterLength = _gameManager.GetGameSettings().ChapterLength;
	        var complLvlCount = _completedManager
		        .GetLevelCompletedCount(_saveManager.GetActiveStorageReference().DisplayName) - _completedBonusLevelsCount;

	        // The cover unlocks when regular completions reach ChapterLength times Number, in dev
	        // mode, or when Number is 0. Example: ChapterLength 10 and Number 2, with 25 completed
	        // including 3 bonus, gives 22, which is at least 20, so the cover unlocks.
	        if (complLvlCount >= chapterLength * Number 
	            || _devModeManager.DevModeFlag 
	            || Number == 0)
	        {
		        Lock.gameObject.SetActive(false);
		        Cover.color = Color.white;
		        return;
	        }
	        
	        Lock.gameObject.SetActive(true);
	        Cover.color = Color.gray;
        }
    }
}
