/*
 * Shows a developer-only button that starts downloading every level pack, and hides itself when
 * dev mode is off or the packs are already loaded or loading. Construct wires the signal handlers
 * and the click listener, then sets the label and the visibility; dev-mode and pack-loaded signals
 * re-run the same visibility check, and localization signals reload the label. A click checks the
 * network first, then free disk space, and only then asks the pack manager to load, showing an
 * error window at the first failed check. OnDestroy removes the same handlers that Construct
 * added.
 */
using Game.Helpers.Signals;
using Game.Managers.AudioManager.Signals;
using Game.Managers.FreeSpaceManager;
using Game.Managers.NetworkManager;
using Game.Managers.PackManager;
using Game.Managers.PackManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.LocalizationSystem;
using Game.UI.Windows;
using Game.UI.Windows.GenericErrorWindow;
using Game.UI.Windows.NetworkErrorWindow;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Buttons
{
    /// <summary>
    /// Load All Pack Button
    /// </summary>
    public class UIAllPackLoadButton : MonoBehaviour
    {
        [SerializeField] private Button _loadButton;
        [SerializeField] private Text _text;
        
        private SignalBus _signalBus;
        private LocalizationSystem _localizationSystem;
        private PackManager _packManager;
        private NetworkManager _networkManager;
        private WindowManager _windowManager;
        private FreeSpaceManager _freeSpaceManager;

        /// <summary>
        /// Localization key for the button label, resolved again on every language change.
        /// </summary>
        private const string _localkit = "ui.mainmenu.alllevelload";
        /// <summary>
        /// Starts false, so the button stays hidden after Construct until a DevModeChangedSignal
        /// reports the flag as true.
        /// </summary>
        private bool _isDev;

        /// <summary>
        /// Button constructor method, called when all injectors are initialized
        /// </summary>
        /// <param name="signalBus"> Base class for the signal/slot system </param>
        /// <param name="packManager">Pack manager</param>
        /// <param name="windowManager">Wondows manager</param>
        /// <param name="networkManager">Network manager</param>
        /// <param name="localizationSystem">Locilazation system</param>
        [Inject]
        public void Construct(SignalBus signalBus, PackManager packManager, WindowManager windowManager, NetworkManager networkManager, LocalizationSystem localizationSystem,
            FreeSpaceManager freeSpaceManager)
        {
            _freeSpaceManager = freeSpaceManager;
            _signalBus = signalBus;
            _localizationSystem = localizationSystem;
            _packManager = packManager;
            _networkManager = networkManager;
            _windowManager = windowManager;

            _signalBus.Subscribe<LocalizationChangedSignal>(OnLocalizationChanged);
            _signalBus.Subscribe<LoadedLevelPackSignal>(OnPackLoaded);
            _signalBus.Subscribe<DevModeChangedSignal>(OnDevModeChanged);
            _loadButton.onClick.AddListener(OnLoadButton);

            // Run after subscribing so the label and visibility reflect the current state even if
            // no signal arrives; with _isDev still false, this first UpdateState hides the object.
            OnLocalizationChanged();
            UpdateState();
        }
        
        private void OnDevModeChanged(DevModeChangedSignal signal)
        {
            _isDev = signal.Flag;
            UpdateState();
        }

        private void OnLocalizationChanged()
        {
            _text.text = _localizationSystem._(_localkit);
        }
        
        private void OnPackLoaded(LoadedLevelPackSignal signal)
        {
            UpdateState();
        }

        private void UpdateState()
        {
            if (_isDev)
            {
                // Deactivating its own GameObject keeps the signal subscriptions, so a later
                // pack-loaded or dev-mode signal can show the button again.
                gameObject.SetActive(!_packManager.IsLoadedAllLevelPacks() && !_packManager.IsLoadingAllLevelPacks());
            }
            else
                gameObject.SetActive(false);
        }
        
        private void OnLoadButton()
        {
            // The checks run in order, network then free space then load state, and only the first
            // failing check reports an error.
            if (!_networkManager.IsNetworkAviability())
            {
                _windowManager.Show<NetworkErrorWindow>();
                
            }
            else if (!_freeSpaceManager.IsAviabilityFreeSpace())
            {
                _windowManager.Show<GenericErrorWindow>("ui.window.spaceerror.ok", "ui.window.spaceerror.header");
            }
            else if (!_packManager.IsLoadedAllLevelPacks() && !_packManager.IsLoadingAllLevelPacks())
            {
                // Checked again here so that a click while a load is already running does not
                // start a second one.
                _packManager.LoadAllLevelPacks();
            }
            
            // Runs on every branch, so a load that has just started can hide the button if the
            // pack manager now reports loading.
            UpdateState();
        }

        private void OnDestroy()
        {
            // Mirrors the subscriptions in Construct, removing them by the same method references.
            _signalBus.Unsubscribe<LocalizationChangedSignal>(OnLocalizationChanged);
            _signalBus.Unsubscribe<LoadedLevelPackSignal>(OnPackLoaded);
            _signalBus.Unsubscribe<DevModeChangedSignal>(OnDevModeChanged);
            _loadButton.onClick.RemoveListener(OnLoadButton);
        }
    }
}
