/*
 * Fills the score label once, at injection, with the score for the profile whose save storage is
 * active. The number is formatted through the localization key for the win window score. Nothing
 * updates the text afterward.
 */
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.LevelCompletedManager;
using Game.Managers.SaveManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.LocalizationSystem;
using Game.UI.Windows;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Game.UI.Score
{
    public class ScoreUI : MonoBehaviour
    {
        [SerializeField] public Text ScoreText;
        
        private ISaveManager _saveManager;

        [Zenject.Inject]
        public void Construct(ISaveManager saveManager, LevelCompletedManager levelCompletedManager, LocalizationSystem localizationSystem)
        {
            SaveStorageReference storageReference = saveManager.GetActiveStorageReference();
            // The score is looked up by the active storage's DisplayName, so two storages with the
            // same name show the same value.
            int score = levelCompletedManager.GetAllProfileScore(storageReference.DisplayName);
            
            ScoreText.text = localizationSystem._("ui.window.win.score", score.ToString());
        }
    }
}
