/*
 * Builds a level label once, when Zenject injects the dependencies, from the chapter and level in
 * the active save storage and the bonus-level bounds in the game settings. Bonus levels get a
 * localized bonus label numbered by chapter. Regular levels get a "chapter.level" suffix, and
 * levels past the bonus range first subtract the bonus count. The text is not refreshed after
 * Construct.
 */
namespace Game.UI.LevelDisplay
{
    using Managers.GameManager;
    using Managers.SaveManager.Interfaces;
    using Systems.LocalizationSystem;
    using UnityEngine;
    using UnityEngine.UI;
    using Zenject;

    public class LevelDisplay : MonoBehaviour
    {
        private int _chapter;

        private GameManager _gameManager;
        public Text Text;

        [Inject]
        public void Construct(ISaveManager saveManager, LocalizationSystem localizationSystem, GameManager gameManager)
        {
            _gameManager = gameManager;

            _chapter = saveManager.GetActiveStorage().GetCurrentChapter();

            var currentLevel = saveManager.GetActiveStorage().GetCurrentLevel();
            // && binds tighter than ||, so this is (inside FirstBonusLevel..LastBonusLevel) or (at
            // or past CeBonusLevel); because it is tested first, levels at or past CeBonusLevel
            // never reach the next branch.
            if (currentLevel >= _gameManager.GetGameSettings().FirstBonusLevel && currentLevel <= _gameManager.GetGameSettings().LastBonusLevel ||
                currentLevel >= _gameManager.GetGameSettings().CeBonusLevel)
            {
                var bonusLevelNumber = saveManager.GetActiveStorage()?.GetCurrentChapter() + 1;

                Text.text = localizationSystem._("ui.window.level.lvl.bonus", new[] { string.Format("{0}", bonusLevelNumber) });
            }
            else if (currentLevel > _gameManager.GetGameSettings().LastBonusLevel)
            {
                // Inclusive count of bonus levels, e.g. FirstBonusLevel 10 and LastBonusLevel 12
                // give 3.
                var bonusCounter = _gameManager.GetGameSettings().LastBonusLevel - _gameManager.GetGameSettings().FirstBonusLevel + 1;
                // Example: chapter 1, ChapterLength 20, level 25, bonusCounter 3 give 25 + 1 - 20
                // - 3 = 3, shown as "2.3".
                Text.text = localizationSystem._("ui.window.level.lvl") + string.Format("{0}.{1}", _chapter + 1,
                    currentLevel + 1 - _chapter * _gameManager.GetGameSettings().ChapterLength - bonusCounter);

            }
            else
            {
                // Example: chapter 0, level 4 gives "1.5", a one-based chapter and level within
                // the chapter.
                Text.text = localizationSystem._("ui.window.level.lvl") + string.Format("{0}.{1}", _chapter + 1, currentLevel + 1 - _chapter * _gameManager.GetGameSettings().ChapterLength);
            }
            
        }
    }
}
