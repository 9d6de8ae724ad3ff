/*
 * Forward and backward buttons that change the selected chapter without loading it, using either
 * clicks or the shoulder buttons. A click wraps the chapter index, announces it with
 * ChapterUpdatedSignal, saves it and then refreshes visibility. Both buttons share one injected
 * array of switch buttons, so each instance shows or hides the whole pair rather than only itself.
 */
using System;
using Game.Helpers.DevModeManager;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.InputManager;
using Game.Managers.LevelSettingsManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Buttons
{
    public class UISwitchChapterButton : MonoBehaviour
    {
        public enum eMode
        {
            Forward,
            Backward
        }
   
        public Button Button;
        public eMode Mode;

        private GameManager _gameManager;
        private ISaveManager _saveManager;
        private SignalBus _signalBus;
        /// <summary>
        /// Index 0 is hidden at the last chapter and index 1 at the first. The array therefore
        /// needs at least two entries, with the forward button first and the backward button
        /// second.
        /// </summary>
        private UISwitchChapterButton[] _uiSwitchChapterButton;

        #region ClassLifeCycles

        [Inject]
        public void Construct(
            ISaveManager saveManager, 
            GameManager gameManager, 
            SignalBus signalBus, 
            UISwitchChapterButton[] uiSwitchChapterButtons,
            GamepadIcon gamepadIconProvider)
        {
            _signalBus = signalBus;
            _gameManager = gameManager;
            _saveManager = saveManager;
            _uiSwitchChapterButton = uiSwitchChapterButtons;
			
            Button.onClick.AddListener(OnButtonClick);

            switch (Mode)
            {
                case eMode.Forward:
                    gamepadIconProvider?.GetGamepadIconImage(Button, PlayerActionTypes.RightBumper);                   
                    break;
                // Any mode other than Forward gets the left bumper glyph.
                default:
                    gamepadIconProvider?.GetGamepadIconImage(Button, PlayerActionTypes.LeftBumper);
                    break;
            }

            Button.onClick.AddListener(() =>
            {
                _signalBus.Fire(new UIAudioPlaySignal
                    {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
            });
			
            _signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);
            HideButton(_saveManager.GetActiveStorage().GetCurrentChapter());
        }

        #endregion

        #region ProtectedAndPrivate

        private void OnInputDown(InputKeyDownSignal signal)
        {
            if (signal.ActionType == PlayerActionTypes.LeftBumper)
            {
                // Besides the active and open-window checks, a button that is not interactable
                // also ignores its bumper.
                if (Mode == eMode.Backward && gameObject.activeSelf && !signal.IsSomeWindowOpen && Button.interactable)
                {
                    OnButtonClick();
                    _signalBus.Fire(new UIAudioPlaySignal
                        {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
                }
            }
            else if (signal.ActionType == PlayerActionTypes.RightBumper)
            {
                if (Mode == eMode.Forward && gameObject.activeSelf && !signal.IsSomeWindowOpen && Button.interactable)
                {
                    OnButtonClick();
                    _signalBus.Fire(new UIAudioPlaySignal
                        {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
                }
            }
        }

        private void OnButtonClick()
        {
            var currentChapter = _saveManager.GetActiveStorage().GetCurrentChapter();
            if (Mode == eMode.Forward)
            {
                currentChapter++;
            }
            else
            {
                currentChapter--;
            }

            // Wraps in both directions, e.g. with ChapterCount 3, Forward from 2 gives 0 and
            // Backward from 0 gives 2.
            if (currentChapter >= GetChapterCount())
            {
                currentChapter = 0;
            }
            else if (currentChapter < 0)
            {
                currentChapter = GetChapterCount() - 1;
            }
			
            // Fired before the new chapter is saved, so a listener that reads storage in response
            // still sees the previous chapter; the signal itself carries the new one.
            _signalBus.Fire(new ChapterUpdatedSignal(currentChapter, Mode));
            
            _saveManager.GetActiveStorage().SetCurrentChapter(currentChapter);
			
            HideButton(currentChapter);
        }

        private void HideButton(int chapter)
        {
            // Both buttons are reset to visible first, so moving away from an end brings the
            // hidden button back.
            _uiSwitchChapterButton[1].gameObject.SetActive(true);
            _uiSwitchChapterButton[0].gameObject.SetActive(true);

            if (chapter <= 0)
            {
                _uiSwitchChapterButton[1].gameObject.SetActive(false);
            }

            // With a single chapter both checks match, and both buttons end up hidden.
            if (chapter == GetChapterCount() - 1)
            {
                _uiSwitchChapterButton[0].gameObject.SetActive(false);
            }
        }

        private int GetChapterCount()
        {
            return _gameManager.GetGameSettings().ChapterCount;
        }

        #region MonoBehaviour

        public void OnDestroy()
        {
            // Removes the click listener and the bumper subscription added in Construct.
            Button.onClick.RemoveListener(OnButtonClick);
            _signalBus.Unsubscribe<InputKeyDownSignal>(OnInputDown);
        }

        #endregion

        #endregion
    }
}
