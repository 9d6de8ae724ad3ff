/*
 * Shows how many puzzles of the active profile's current chapter are completed, as a localized
 * bonus line ending in a count out of 15. Construct stores its dependencies, subscribes to
 * language changes and calls Init, which fetches the count once and caches it in _puzzlesCount.
 * OnLocalize only reformats that cached number, so a changed count appears only after Init runs
 * again.
 */
using System;
using Game.Managers.PuzzleManager;
using Game.Managers.SaveManager.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Game.Systems.LocalizationSystem;

namespace Game.UI.Bonus
{
    public class BonusUI : MonoBehaviour
    {
        [SerializeField]
        private Text _bonusText;
        private Game.Systems.LocalizationSystem.LocalizationSystem _localizationSystem;
        private PuzzleManager _puzzleManager;
        private int _puzzlesCount;
        private ISaveManager _saveManager;
        private SignalBus _signalBus;

        [Inject]
        public void Construct(ISaveManager saveManager,PuzzleManager puzzleManager, Game.Systems.LocalizationSystem.LocalizationSystem localizationSystem, [Inject(Id = "BonusText")] Text bonusText, SignalBus signalBus)
        {
            _puzzleManager = puzzleManager;
            _localizationSystem = localizationSystem;
            // The injected "BonusText" text replaces whatever was assigned to the serialized field
            // in the inspector.
            _bonusText = bonusText;
            _signalBus = signalBus;
            _saveManager = saveManager;
            _signalBus?.Subscribe<LocalizationChangedSignal>(OnLocalize);
            Init();
        }

        public void Init()
        {
            int chapter = _saveManager.GetActiveStorage().GetCurrentChapter();
            string activeStorageReferenceName = _saveManager.GetActiveStorageReference().DisplayName;
            _puzzlesCount = _puzzleManager.GetPuzzleCompleteToChapters(activeStorageReferenceName, chapter);
            OnLocalize();
        }


        private void OnLocalize()
        {
            // With 7 completed puzzles the argument passed is " 7/15", and its leading space is
            // part of that argument.
            _bonusText.text = _localizationSystem._("ui.window.win.bonus", " " + _puzzlesCount + "/15");
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<LocalizationChangedSignal>(OnLocalize);
        }

        private void OnDestroy()
        {
            Dispose();
        }
    }
}
