/*
 * Keeps the cabinet screen's header and star balance text up to date and plays an unlock effect.
 * Construct stores the services, computes the balance and the header once, then subscribes to
 * three signals. An object-unlock signal recomputes the balance, a localization change reloads the
 * header, and a start-FX signal spawns OpenFX at the given position. The balance is the stars
 * earned on completed levels minus the stars the cabinet manager reports as spent. Dispose removes
 * the three subscriptions.
 */
using System;
using Spine.Unity;
using Game.Managers.AudioManager.Signals;
using Game.Managers.PackManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.Cabinet;
using Game.Managers.CameraManager;
using Game.Managers.GameManager;
using Game.Managers.InputManager;
using Game.Managers.LevelCompletedManager;
using Game.Managers.NetworkManager;
using Game.Systems.LocalizationSystem;
using Game.UI.Windows;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Cabinet
{
    /// <summary>
    /// Cabinet header
    /// </summary>
    public class CabinetController : MonoBehaviour, IDisposable
    {
        /// <summary>
        /// Effect prefab cloned for each CabinetStartFxSignal; the clone is activated explicitly,
        /// so the prefab itself may be stored inactive.
        /// </summary>
        public GameObject OpenFX;
        
        [SerializeField] private Text _cabinetHeaderText;
        [SerializeField] private Text _starBalanceText;
        private CabinetManager _cabinetManager;
        private readonly string _localizationKey = "ui.mainmenu.cabinetbutton";
        private GameManager _gameManager;
        private LevelCompletedManager _levelCompletedManager;
        private LocalizationSystem _localizationSystem;
        private ISaveManager _saveManager;
        private SignalBus _signalBus;
        /// <summary>
        /// Cached balance, last written to _starBalanceText.
        /// </summary>
        private int _starBalance;
        
        /// <inheritdoc/>
        public void Dispose()
        {
            _signalBus.Unsubscribe<CabinetSignals.CabinetObjectUnlockSignal>(OnObjectUnlock);
            _signalBus.Unsubscribe<LocalizationChangedSignal>(OnLocalize);
            _signalBus.Unsubscribe<CabinetSignals.CabinetStartFxSignal>(StartFX);
        }

        public void StartFX(CabinetSignals.CabinetStartFxSignal signal)
        {
            // Each clone is destroyed 2 seconds after it is created, regardless of how long its
            // effect runs.
            var fxObj = Instantiate(OpenFX);
            fxObj.transform.position = signal.Position;
            fxObj.SetActive(true);
            Destroy(fxObj, 2);
        }


        [Inject]
        private void Construct(LocalizationSystem localizationSystem,
            ISaveManager saveManager,
            SignalBus signalBus,
            LevelCompletedManager levelCompletedManager,
            GameManager gameManager, CabinetManager cabinetManager)
        {
            _signalBus = signalBus;
            _gameManager = gameManager;
            _saveManager = saveManager;
            _localizationSystem = localizationSystem;
            _levelCompletedManager = levelCompletedManager;
            _cabinetManager = cabinetManager;
            
            // Run before subscribing, so the first values come from the current save rather than
            // from a signal.
            Initialize();
            
            _signalBus.Subscribe<CabinetSignals.CabinetObjectUnlockSignal>(OnObjectUnlock);
            _signalBus.Subscribe<CabinetSignals.CabinetStartFxSignal>(StartFX);
            _signalBus.Subscribe<LocalizationChangedSignal>(OnLocalize);
        }

        private void OnObjectUnlock(CabinetSignals.CabinetObjectUnlockSignal signal)
        {
            _starBalance = GetStarBalance();
            SetStarBalanceText();
        }

        private void Initialize()
        {
            _starBalance = GetStarBalance();
            SetStarBalanceText();
            OnLocalize();
        }

        private int GetStarBalance()
        {
            string displayName = _saveManager.GetActiveStorageReference().DisplayName;
            int Stars = 0;
            // The range ends at whichever is larger of MaxLevel and LastBonusLevel, so bonus
            // levels beyond MaxLevel also count.
            int MaxLvl = _gameManager.GetGameSettings().MaxLevel;

            if (MaxLvl < _gameManager.GetGameSettings().LastBonusLevel)
            {
                MaxLvl = _gameManager.GetGameSettings().LastBonusLevel;
            }

            // Inclusive of MaxLvl + 1, so MaxLvl + 2 indices starting from 0 are checked: MaxLvl
            // 44 checks levels 0 through 45.
            for (int i = 0; i <= MaxLvl + 1; i++)
            {
                if (_levelCompletedManager.CheckCompliteLevel(displayName, i))
                {
                    // Only completed levels contribute, each adding whatever IsLevelGetStar
                    // returns for it.
                    Stars += _levelCompletedManager.IsLevelGetStar(displayName, i);
                }
            }

            // Spent stars are subtracted, so 12 earned with 5 spent gives 7; nothing clamps the
            // result at zero.
            Stars -= _cabinetManager.GetSpendStars();

            return Stars;
        }

        private void SetStarBalanceText()
        {
            _starBalanceText.text = _starBalance.ToString();
        }

        private void OnLocalize()
        {
            _cabinetHeaderText.text = _localizationSystem._(_localizationKey);
        }
    }
}
