/*
 * Sets the native window title to localized text whenever the language changes. The constructor
 * subscribes to LocalizationChangedSignal and captures the active window handle once. Each signal
 * then builds a key from the build type and, if the current language has that key, passes its text
 * to the user32 SetWindowText call. Dispose removes the subscription.
 */
using System;
using System.Runtime.InteropServices;
using Game.Managers.VersionManager;
using Zenject;

namespace Game.Systems.LocalizationSystem
{
    public class ApplicationNameLocalizationHandler : IDisposable
    {
        private readonly LocalizationSystem _localizationSystem;
        private readonly VersionManagerInstaller.GameVersion _version;
        private readonly SignalBus _signalBus;
        private readonly IntPtr _windowPtr;
        
        [DllImport("user32.dll")]
        public static extern bool SetWindowText(IntPtr hwnd, string lpString);

        [DllImport("user32.dll")]
        public static extern IntPtr GetActiveWindow();

        public ApplicationNameLocalizationHandler(
            SignalBus signalBus,
            LocalizationSystem localizationSystem,
            VersionManagerInstaller.GameVersion version)
        {
            _signalBus = signalBus;
            _localizationSystem = localizationSystem;
            _version = version;
            _signalBus.Subscribe<LocalizationChangedSignal>(OnLocalize);
            // Captured only once, at construction; if no window is active then, the handle is zero
            // and the title is never changed.
            _windowPtr = GetActiveWindow();
        }

        public void Dispose()
        {
            _signalBus.Unsubscribe<LocalizationChangedSignal>(OnLocalize);
        }

        private void OnLocalize()
        {
            // The key ends in the lowercased build type name; for example, a build type named
            // Release gives "window.title.release".
            string formatString = "window.title." + _version.BuildType.ToString().ToLower();
            if (_localizationSystem.IsLocalized(formatString) && _windowPtr != IntPtr.Zero)
            {
                SetWindowText(_windowPtr, _localizationSystem.@_(formatString));
            }
        }
    }
}
