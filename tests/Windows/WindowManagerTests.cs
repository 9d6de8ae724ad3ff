/*
 * Checks WindowManager bookkeeping: pausing, the InputWindowsSignal sent as windows open and
 * close, the OpenedWindows list, and clearing everything on scene unload.
 */
using System.Collections.Generic;
using Game.Managers.GameManager;
using Game.Managers.InputManager;
using Game.Managers.SceneManager.Signals;
using Game.UI.Windows;
using Game.UI.Windows.GenericErrorWindow;
using Xunit;
using Zenject;

namespace Game.Tests.Windows
{
    public class WindowManagerTests
    {
        [Fact]
        public void OpenWindows_PauseTheGame_AndTheLastOneClosedUnpausesOnlyInGameplay()
        {
            using var game = WindowKit.AtMenu();
            var windows = game.Windows();
            var pause = game.Resolve<GamePauseManager>();
            var inputSignals = new List<bool>();
            // Records each IsWindowOpen value so the test can check that false is sent only when
            // the last window closes.
            game.Resolve<SignalBus>().Subscribe<InputWindowsSignal>(s => inputSignals.Add(s.IsWindowOpen));

            windows.Show<ErrorWindow>("a", "b");
            windows.Show<GenericErrorWindow>("ok", "text");
            Assert.True(pause.IsPaused());
            windows.Hide<ErrorWindow>();
            Assert.DoesNotContain(false, inputSignals);
            windows.Hide<GenericErrorWindow>();
            Assert.Empty(windows.OpenedWindows);
            Assert.False(inputSignals[inputSignals.Count - 1]);
            // In the menu state the game stays paused after every window closes; only in gameplay
            // does closing the last one unpause.
            Assert.True(pause.IsPaused());
            game.Settle();
            // The entry leaves OpenedWindows at once, but IsShowing is checked only after
            // settling.
            Assert.False(windows.GetWindow<ErrorWindow>().IsShowing());

            game.ChangeState(GameState.Gameplay);
            Assert.False(pause.IsPaused());
            windows.Show<ErrorWindow>("a", "b");
            Assert.True(pause.IsPaused());
            windows.Hide<ErrorWindow>();
            Assert.False(pause.IsPaused());
        }

        [Fact]
        public void SceneUnload_HidesEveryShowingWindow_AndForgetsThem()
        {
            using var game = WindowKit.AtMenu();
            var windows = game.Windows();
            windows.Show<ErrorWindow>("a", "b");
            windows.Show<ErrorWindow>("c", "d");
            windows.Show<GenericErrorWindow>("ok", "text");
            // Showing ErrorWindow twice counts as two entries, so OpenedWindows holds three.
            Assert.Equal(3, windows.OpenedWindows.Count);

            game.Resolve<SignalBus>().Fire(new SceneUnloadSignal());
            game.Settle();

            Assert.Empty(windows.OpenedWindows);
            Assert.False(windows.GetWindow<ErrorWindow>().IsShowing());
            Assert.False(windows.GetWindow<GenericErrorWindow>().IsShowing());
        }
    }
}
