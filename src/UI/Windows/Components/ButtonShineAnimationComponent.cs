/*
 * Decides once, during injection, whether to start a looping pulse on the Shine image. It
 * subtracts the completed bonus levels from the profile's completed-level count and divides the
 * result by 15 to get an index. It then checks for a comics set at that index and for a missing
 * "comics_" save key. The pulse starts only if that index also equals the current chapter plus
 * one.
 */
using DG.Tweening;
using Game.Managers.ComicsManager;
using Game.Managers.GameManager;
using Game.Managers.LevelCompletedManager;
using Game.Managers.SaveManager.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.Components
{
	public class ButtonShineAnimationComponent : MonoBehaviour
	{
		private ComicsManager _comicsManager;

		private GameManager _gameManager;
		private LevelCompletedManager _levelCompletedManager;
		private ISaveManager _saveManager;
		private SignalBus _signalBus;

		public Image Shine;

		private int _completedBonusLevelsCount;
		private string _profileName;

		[Inject]
		public void Construct(ISaveManager saveManager, GameManager gameManager,
			LevelCompletedManager levelCompletedManager, ComicsManager comicsManager)
		{
			_saveManager = saveManager;
			_gameManager = gameManager;
			_levelCompletedManager = levelCompletedManager;
			_comicsManager = comicsManager;

			_profileName = _saveManager.GetActiveStorageReference().DisplayName;

			if (Shine == null)
			{
				Shine = transform.GetComponent<Image>();
			}

			Shine.gameObject.SetActive(false);

			// The upper bound adds 1, so LastBonusLevel itself is counted.
			for (int i = _gameManager.GetGameSettings().FirstBonusLevel;
				i < _gameManager.GetGameSettings().LastBonusLevel + 1;
				i++)
			{
				if (_levelCompletedManager.CheckCompliteLevel(_profileName, i))
					_completedBonusLevelsCount++;
			}

			// When the stored chapter is 4, bonus levels are not subtracted.
			if (_saveManager.GetActiveStorage().GetCurrentChapter() == 4)
				_completedBonusLevelsCount = 0;

			// Example: 32 completed levels minus 2 bonus levels gives 30, and 30 / 15 gives index
			// 2 and the key "comics_2".
			int levelCompletedCount = _levelCompletedManager.GetLevelCompletedCount(_profileName) -
			                          _completedBonusLevelsCount;

			var comicsSet = _comicsManager.GetComicsForChapter(levelCompletedCount / 15);

			var _saveStorage = _saveManager.GetActiveStorage();
			bool hasComics = _saveStorage.Has("comics_" + levelCompletedCount / 15);

			// At FirstBonusLevel completed levels or more, both the comics set and the key are
			// taken from the next index.
			if (levelCompletedCount >= _gameManager.GetGameSettings().FirstBonusLevel)
			{
				comicsSet = _comicsManager.GetComicsForChapter(levelCompletedCount / 15 + 1);
				hasComics = _saveStorage.Has("comics_" + (levelCompletedCount / 15 + 1));
			}

			int currentChapter = _saveManager.GetActiveStorage().GetCurrentChapter() + 1;

			// Integer division is used, so with 30 completed levels and a stored chapter of 1 the
			// pulse starts only if the comics set is found and the key is absent.
			if (comicsSet != null && !hasComics && currentChapter == levelCompletedCount / 15)
			{
				StartShine();
			}
		}

		private void StartShine()
		{
			Shine.gameObject.SetActive(true);
			// Loops forever, fading alpha to 0.5 over 0.75 s and back to 1 over 0.75 s.
			DOTween.Sequence().Append(Shine.DOFade(0.5f, 0.75f)).Append(Shine.DOFade(1.0f, 0.75f)).SetLoops(-1);
		}
	}
}
