/*
 * Fills the puzzle canvas texts with localized strings and refreshes them whenever the language
 * changes. The header text gets the name for the active save's current chapter, and the puzzle
 * name text gets a fixed window header key. The subscription made at construction is removed when
 * the object is destroyed.
 */
using System;
using Game.Helpers.DevModeManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.LocalizationSystem;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Puzzle
{
    public class UIPuzzleCanvas : MonoBehaviour
    {
        /// <summary>
        /// The current chapter is appended to this prefix to build the key for the header text.
        /// </summary>
        private readonly string _localKitPreffix = "ui.puzzle.name.";
        
        private LocalizationSystem _localizationSystem;
        private ISaveManager _saveManager;
        private Text _puzzleHeaderText;
        private TextMesh _puzzleName;
        
        [Inject]
        private SignalBus _signalBus;
        
        [Inject]
        private void Construct(
            LocalizationSystem localizationSystem, DevModeManager devModeManager, ISaveManager saveManager,
            [Inject(Id = "PuzzleHeaderText")] Text puzzleHeaderText,
            [Inject(Id = "PuzzleName")] TextMesh puzzleName)
        {
            _saveManager = saveManager;
            _localizationSystem = localizationSystem;
            _puzzleName = puzzleName;
            _puzzleHeaderText = puzzleHeaderText;
            
            // _signalBus is injected before this method runs, so texts refresh on every language
            // change. They are also set once, here.
            _signalBus?.Subscribe<LocalizationChangedSignal>(OnLocalize);
            OnLocalize();
        }

        private void OnLocalize()
        {
            // The chapter is read on every call, so a language change also picks up a chapter
            // change made since the last refresh.
            var currentChapter = _saveManager.GetActiveStorage().GetCurrentChapter();

            _puzzleHeaderText.text = _localizationSystem._(_localKitPreffix + currentChapter);
            _puzzleName.text = _localizationSystem._("ui.window.puzzle.header");
        }
        
        /// <summary>
        /// Called from OnDestroy. Without it, the bus would keep calling OnLocalize after the
        /// canvas is destroyed.
        /// </summary>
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
