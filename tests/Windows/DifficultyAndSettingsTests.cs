/*
 * Checks the difficulty switch and settings windows against the services and save storage behind
 * them. Difficulty is written only on Ok, while a change signal fires on both Ok and Cancel.
 * Settings apply to audio, screen and controls while the window is open. Cancel puts back the
 * values read when it opened, and Save keeps the new ones.
 */
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.AudioSettings;
using Game.Systems.ControlSettings;
using Game.Systems.ScreenSettings;
using Game.UI.Windows;
using Game.UI.Windows.DifficultySwitchWindow;
using Game.UI.Windows.SettingsWindow;
using InControl;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;
using AudioSettings = Game.Systems.AudioSettings.AudioSettings;

namespace Game.Tests.Windows
{
    public class DifficultyAndSettingsTests
    {
        [Fact]
        public void Difficulty_OkStoresTheChoice_CancelKeepsTheStoredOne_BothSignal()
        {
            using var game = WindowKit.AtMenu();
            var storage = game.Resolve<ISaveManager>().GetActiveStorage();
            int signals = 0;
            // Counts GameDifficultyChangedSignal fires over both openings of the window.
            game.Resolve<SignalBus>().Subscribe<GameDifficultyChangedSignal>(() => signals++);

            game.Windows().Show<DifficultySwitchWindow>(new DifficultySwitchWindowParams {IsHiddenClose = false});
            // IsHiddenClose set to false keeps the Cancel button active.
            Assert.True(game.Find<DifficultySwitchWindow>("Cancel").activeSelf);
            game.Click<DifficultySwitchWindow>("Hard");
            game.Click<DifficultySwitchWindow>("Ok");
            Assert.Equal(EGameDifficulty.Hard, storage.GetGameDifficulty());
            Assert.Equal(1, signals);
            Assert.False(game.IsShown<DifficultySwitchWindow>());
            game.Settle();

            game.Windows().Show<DifficultySwitchWindow>(new DifficultySwitchWindowParams {IsHiddenClose = false});
            game.Click<DifficultySwitchWindow>("Relax");
            // Picking a difficulty updates the description straight away, before any confirm.
            Assert.Equal("No time limit.", game.Find<DifficultySwitchWindow>("Description").GetComponent<Text>().text);
            game.Click<DifficultySwitchWindow>("Cancel");
            Assert.Equal(EGameDifficulty.Hard, storage.GetGameDifficulty());
            // Cancel leaves Hard stored yet still fires the signal, which brings the count to 2.
            Assert.Equal(2, signals);
        }

        [Fact]
        public void Settings_ApplyLive_CancelRestoresWhatWasThereOnOpen_SaveKeeps()
        {
            using var game = WindowKit.AtMenu();
            var audio = game.Resolve<AudioSettings>();
            var screen = game.Resolve<ScreenSettings>();
            var controls = game.Resolve<ControllSettings>();
            var storage = game.Resolve<ISaveManager>().GetActiveStorage();
            // Finds a named child of the settings window and returns its component of type T.
            T Part<T>(string path) where T : Component => game.Find<SettingsWindow>(path).GetComponent<T>();
            // Values from before opening, compared against the live values after Cancel.
            bool fullscreen = screen.Fullscreen, customCursor = screen.CustomCursor;
            float music = audio.MusicVolume, sound = audio.SoundVolume;

            game.Windows().Show<SettingsWindow>();
            Part<Slider>("Music").value = 0.25f;
            Part<Slider>("Sfx").value = 0.5f;
            Part<Toggle>("SoundOn").isOn = false;
            Part<Toggle>("FullscreenToggle").isOn = !fullscreen;
            Part<Toggle>("CursorToggle").isOn = customCursor;
            // Slider values 0.25 and 0.5 become volumes 25 and 50. Turning SoundOn off disables
            // music and sound together.
            Assert.Equal((25f, 50f, false, false), (audio.MusicVolume, audio.SoundVolume, audio.MusicEnabled, audio.SoundEnabled));
            // The volume reaches storage while the window is still open, not only on Save.
            Assert.Equal(25f, storage.GetMusicVolume());
            Assert.Equal(!fullscreen, Screen.fullScreen);
            // Setting CursorToggle to the current CustomCursor value flips CustomCursor, so the
            // toggle shows the inverse of the setting.
            Assert.Equal(!customCursor, screen.CustomCursor);

            Part<Toggle>("GamepadToggle").isOn = true;
            Assert.False(controls.Gamepad);
            // With no device attached, the gamepad is refused: the setting stays off, the toggle
            // snaps back and an error window opens.
            Assert.False(Part<Toggle>("GamepadToggle").isOn);
            Assert.True(game.IsShown<ErrorWindow>());
            game.Settle();
            game.Click<ErrorWindow>("Yes");
            // Once a device is attached, the same toggle turns the gamepad on.
            InControl.InputManager.AttachDevice(new InputDevice("pad"));
            Part<Toggle>("GamepadToggle").isOn = true;
            Assert.True(controls.Gamepad);

            game.Click<SettingsWindow>("Cancel");
            Assert.Equal((music, sound, true, true), (audio.MusicVolume, audio.SoundVolume, audio.MusicEnabled, audio.SoundEnabled));
            // Cancel restores fullscreen and the cursor as they were at opening, and turns the
            // gamepad back off.
            Assert.Equal((fullscreen, customCursor, false), (Screen.fullScreen, screen.CustomCursor, controls.Gamepad));
            Assert.Equal(music, storage.GetMusicVolume());
            game.Settle();

            game.Windows().Show<SettingsWindow>();
            Part<Slider>("Music").value = 0.75f;
            game.Click<SettingsWindow>("Save");
            Assert.False(game.IsShown<SettingsWindow>());
            // Save closes the window and keeps 0.75 as a stored volume of 75.
            Assert.Equal(75f, storage.GetMusicVolume());
        }
    }
}
