/*
 * These tests check the WindowManager itself rather than the content of any window. They cover how
 * opening and closing windows drives the pause and InputWindowsSignal, how a scene unload clears
 * the windows, and how every window type behaves when shown again during its fade-out.
 */
using System.Collections.Generic;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BoosterManager.Interfaces;
using Game.Managers.GameManager;
using Game.Managers.InputManager;
using Game.Managers.SceneManager.Signals;
using Game.UI.Windows;
using Game.UI.Windows.AchievementDisplay;
using Game.UI.Windows.BriefingWindow;
using Game.UI.Windows.BuyBonusWindow;
using Game.UI.Windows.BuyBoosterWindow;
using Game.UI.Windows.BuyLifeWindow;
using Game.UI.Windows.ChestLevelWindow;
using Game.UI.Windows.ChestStarWindow;
using Game.UI.Windows.ComingSoonWindow;
using Game.UI.Windows.DifficultySwitchWindow;
using Game.UI.Windows.ExitWindow;
using Game.UI.Windows.FailPromoWindow;
using Game.UI.Windows.FailWindow;
using Game.UI.Windows.GenericErrorWindow;
using Game.UI.Windows.GenericPopupWindow;
using Game.UI.Windows.Interfaces;
using Game.UI.Windows.PauseWindow;
using Game.UI.Windows.PremiumMarketWindow;
using Game.UI.Windows.ProfileWindow;
using Game.UI.Windows.Promo;
using Game.UI.Windows.PurchaseErrorWindow;
using Game.UI.Windows.RateWindow;
using Game.UI.Windows.RestartWindow;
using Game.UI.Windows.UnlockBoosterWindow;
using Game.UI.Windows.Wallpapers;
using UnityEngine;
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
            // Records every IsWindowOpen value sent as windows open and close.
            game.Resolve<SignalBus>().Subscribe<InputWindowsSignal>(s => inputSignals.Add(s.IsWindowOpen));

            windows.Show<ErrorWindow>("a", "b");
            windows.Show<GenericErrorWindow>("ok", "text");
            Assert.True(pause.IsPaused());
            // While one window stays open, hiding another sends no false.
            windows.Hide<ErrorWindow>();
            Assert.DoesNotContain(false, inputSignals);
            // Closing the last window empties the list and sends false. The game stays paused,
            // because the menu is not Gameplay.
            windows.Hide<GenericErrorWindow>();
            Assert.Empty(windows.OpenedWindows);
            Assert.False(inputSignals[inputSignals.Count - 1]);
            Assert.True(pause.IsPaused());
            // The window still shows during its fade; only after the Settle does IsShowing turn
            // false.
            game.Settle();
            Assert.False(windows.GetWindow<ErrorWindow>().IsShowing());

            // In Gameplay the pause follows the windows: on while one is open, off once the last
            // closes.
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
            // Showing the same type twice adds a second entry, so three are counted.
            windows.Show<ErrorWindow>("c", "d");
            windows.Show<GenericErrorWindow>("ok", "text");
            Assert.Equal(3, windows.OpenedWindows.Count);

            // The unload signal empties the list; the windows finish hiding only after the Settle.
            game.Resolve<SignalBus>().Fire(new SceneUnloadSignal());
            game.Settle();

            Assert.Empty(windows.OpenedWindows);
            Assert.False(windows.GetWindow<ErrorWindow>().IsShowing());
            Assert.False(windows.GetWindow<GenericErrorWindow>().IsShowing());
        }

        [Fact]
        public void AWindowShownAgainWhileItFadesOut_StaysShown()
        {
            using var game = WindowKit.AtMenu();
            var windows = game.Windows();
            // Shows a window, lets it settle, then hides it and shows it again at once, while the
            // fade-out runs. After the Settle the window must be showing and its object active,
            // and the type name in the assert message names the failing window. The args are the
            // ones Show passes to that type.
            void Reopen<T>(params object[] args) where T : MonoBehaviour, IWindow
            {
                windows.Show<T>(args);
                game.Settle();
                windows.Hide<T>();
                windows.Show<T>(args);
                game.Settle();
                T window = windows.GetWindow<T>();
                Assert.True(window.IsShowing() && window.gameObject.activeSelf, typeof(T).Name);
                windows.Hide<T>();
                game.Settle();
            }

            Reopen<CabinetConfirmWindow>("armchair", 3);
            Reopen<ErrorWindow>("a", "b");
            Reopen<UiAchievementsWindow>();
            Reopen<BriefingWindow>();
            Reopen<BuyBonusWindow>(BonusType.MultifunctionalHammer);
            Reopen<BuyBoosterWindow>(BoosterType.Acceleration);
            Reopen<BuyLifeWindow>();
            Reopen<ChestLevelWindow>();
            Reopen<ChestStarWindow>();
            Reopen<ComingSoonWindow>();
            Reopen<DifficultySwitchWindow>(new DifficultySwitchWindowParams());
            Reopen<ExitWindow>();
            Reopen<FailPromoWindow>(1);
            Reopen<FailWindow>(new FailWindowParams {CurrentLevel = 1});
            Reopen<GenericErrorWindow>("ok", "text");
            Reopen<GenericPopupWindow>(new GenericPopupWindowParams {HeaderText = "H", MessageText = "M", OkText = "O"});
            Reopen<PauseWindow>();
            Reopen<PremiumMarketWindow>();
            Reopen<ProfileWindow>();
            Reopen<PromoGamesWindow>();
            Reopen<PurchaseErrorWindow>();
            Reopen<RateWindow>();
            Reopen<RestartWindow>(4);
            Reopen<UnlockBoosterWindow>(BoosterType.StartPack, 1);
            Reopen<WallpaperBonusWindow>();
            Reopen<WallpaperConfirmWindow>("1");
        }
    }
}
