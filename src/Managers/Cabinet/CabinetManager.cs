/*
 * Tracks which cabinet items each save profile has opened and how many stars the player has left
 * to spend on them. Construct subscribes to game-state and item-created signals and loads the
 * stored Settings, or starts a new one; Dispose unsubscribes and writes Settings back to the
 * active storage. Entering the Cabinet state clears the button list and recomputes the cached star
 * balance. Per-profile records are keyed by the active storage's display name, and an item gets a
 * closed entry the first time it is queried. UnlockItem records the price paid, fires an effect
 * signal at the item's button and recomputes the balance.
 */
using System;
using System.Collections.Generic;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.LevelCompletedManager;
using Game.Managers.SaveManager.Interfaces;
using Game.UI.Cabinet;
using static Game.UI.Cabinet.CabinetSignals;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Zenject;

namespace Game.Managers.Cabinet
{
    public class CabinetManager : IDisposable
    {
        /// <summary>
        /// Buttons reported through CabinetItemCreatedSignal since the last reset, in arrival
        /// order; index 0 receives UI selection, and UnlockItem looks buttons up here by game
        /// object name.
        /// </summary>
        private List<Button> _buttonsList;
        private CabinetController _cabinetController;
        private GameManager.GameManager _gameManager;
        private CabinetItemSettings[] _itemSettings;
        private LevelCompletedManager.LevelCompletedManager _levelCompletedManager;
        private ISaveManager _saveManager;
        private Settings _settings;
        private SignalBus _signalBus;
        /// <summary>
        /// Cached balance, refreshed only on entering the Cabinet state and after UnlockItem;
        /// TryBuy compares against this cached value rather than recomputing it.
        /// </summary>
        private int _starBalance;

        public void Dispose()
        {
            _signalBus.Unsubscribe<CabinetItemCreatedSignal>(OnCabinetItemCreated);
            // Writing Settings here persists every unlock and price recorded during the session.
            _saveManager.GetActiveStorage().SetCabinetSettings(_settings);
            _signalBus.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
        }

        [Inject]
        private void Construct(
            SignalBus signalBus,
            ISaveManager saveManager,
            GameManager.GameManager gameManager,
            LevelCompletedManager.LevelCompletedManager levelCompletedManager,
            [Inject(Id = "ItemSettings")] CabinetItemSettings[] itemSettings)
        {
            _saveManager = saveManager;
            _signalBus = signalBus;
            _gameManager = gameManager;
            _levelCompletedManager = levelCompletedManager;
            _buttonsList = new List<Button>();
            _itemSettings = itemSettings;
            _signalBus.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
            _signalBus.Subscribe<CabinetItemCreatedSignal>(OnCabinetItemCreated);
            // If there is no active storage or it holds no cabinet settings, the manager starts
            // with an empty Settings.
            _settings = _saveManager.GetActiveStorage()?.GetCabinetSettings() ?? new Settings();
        }

        private void OnGameStateChanged(GameStateChangedSignal signal)
        {
            if (signal.NewGameState == GameState.Cabinet)
            {
                _buttonsList.Clear();
                _starBalance = GetStarBalance();
            }
        }

        /// <summary>
        /// Linear search by Id that returns the first match; an id with no settings entry prices as
        /// 0.
        /// </summary>
        public int GetItemPrice(string item)
        {
            foreach (var item2 in _itemSettings)
                if (item2.Id == item)
                    return item2.Price;
            return 0;
        }

        private void OnCabinetItemCreated(CabinetItemCreatedSignal signal)
        {
            // The Contains check keeps each button once even if the same button is reported again.
            if (!_buttonsList.Contains(signal.Button))
                _buttonsList.Add(signal.Button);

            // Selection is reset to the first button in the list after each report, so the
            // earliest button since the last clear keeps focus.
            if (_buttonsList.Count > 0)
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(_buttonsList[0].gameObject);
        }

        /// <summary>
        /// Only checks affordability and does not deduct stars or open the item, which UnlockItem
        /// does. Example: with a cached balance of 5, price "5" returns true and "6" returns false;
        /// int.Parse throws on non-numeric text.
        /// </summary>
        public bool TryBuy(string item, string price)
        {
            var fileName = _saveManager.GetActiveStorageReference().DisplayName;
            var profileInfo = GetProfileInfo(fileName);
            CheckItemInData(item, profileInfo);
            return _starBalance >= int.Parse(price);
        }

        /// <summary>
        /// Sums the Price stored on each opened item of the active profile, which is the price
        /// recorded at unlock time.
        /// </summary>
        public int GetSpendStars()
        {
            var fileName = _saveManager.GetActiveStorageReference().DisplayName;
            var profileInfo = GetProfileInfo(fileName);
            var result = 0;
            foreach (var pair in profileInfo.CabinetData)
                if (pair.Value.IsOpen)
                    result += pair.Value.Price;

            return result;
        }

        public bool IsUnlocked(string name)
        {
            var fileName = _saveManager.GetActiveStorageReference().DisplayName;
            var profileInfo = GetProfileInfo(fileName);
            CheckItemInData(name, profileInfo);
            return profileInfo.CabinetData[name].IsOpen;
        }

        /// <summary>
        /// Balance is the sum of IsLevelGetStar over completed levels minus GetSpendStars. Levels 0
        /// through max(MaxLevel, LastBonusLevel) + 1 inclusive are checked; with MaxLevel 10 and
        /// LastBonusLevel 12, levels 0 to 13 are examined.
        /// </summary>
        private int GetStarBalance()
        {
            var fileName = _saveManager.GetActiveStorageReference().DisplayName;
            var result = 0;
            var needLevel = _gameManager.GetGameSettings().MaxLevel;
            if (needLevel < _gameManager.GetGameSettings().LastBonusLevel)
                needLevel = _gameManager.GetGameSettings().LastBonusLevel;
            for (var i = 0; i <= needLevel + 1; i++)
                if (_levelCompletedManager.CheckCompliteLevel(fileName, i))
                    result += _levelCompletedManager.IsLevelGetStar(fileName, i);

            result -= GetSpendStars();
            return result;
        }

        public void UnlockItem(string key, string price)
        {
            var fileName = _saveManager.GetActiveStorageReference().DisplayName;
            var profileInfo = GetProfileInfo(fileName);
            CheckItemInData(key, profileInfo);
            // Storing the paid price is what lets GetSpendStars subtract it from later balances.
            profileInfo.CabinetData[key].Price = int.Parse(price);
            profileInfo.CabinetData[key].IsOpen = true;
            // The button whose game object name equals the item key supplies the effect position
            // from its TargetObjects[1].
            var thisButton = _buttonsList.Find(x => x.gameObject.name == key);
            _signalBus.Fire(new CabinetStartFxSignal
            {
                Position = thisButton.GetComponent<UiCabinetIntemController>().TargetObjects[1].transform.position
            });
            // After clearing, the next reported button becomes index 0 and takes selection; the
            // balance is recomputed before CabinetObjectUnlockSignal so listeners see the new
            // value through this manager.
            _buttonsList.Clear();
            _starBalance = GetStarBalance();
            _signalBus.Fire<CabinetObjectUnlockSignal>();
        }

        /// <summary>
        /// Adds a closed entry for an unseen key and saves the whole Settings immediately; existing
        /// entries are left unchanged.
        /// </summary>
        private void CheckItemInData(string key, ProfileInfo profileInfo)
        {
            if (profileInfo.CabinetData.ContainsKey(key)) return;

            profileInfo.CabinetData[key] = new CabinetObjectInfo
            {
                Name = key,
                IsOpen = false
            };
            _saveManager.GetActiveStorage().SetCabinetSettings(_settings);
        }

        /// <summary>
        /// Creates and appends a profile record for an unseen name, so the result is never null and
        /// each name appears once.
        /// </summary>
        public ProfileInfo GetProfileInfo(string profileName)
        {
            if (_settings.CabinetData.Find(x => x.ProfileName == profileName) == null) _settings.CabinetData.Add(new ProfileInfo(profileName));

            return _settings.CabinetData.Find(x => x.ProfileName == profileName);
        }

        /// <summary>
        /// Per-profile record whose CabinetData maps item name to its state; ProfileName is fixed
        /// at construction.
        /// </summary>
        [Serializable]
        public class ProfileInfo
        {
            public Dictionary<string, CabinetObjectInfo> CabinetData = new();

            public ProfileInfo(string profileName)
            {
                ProfileName = profileName;
            }

            public string ProfileName { get; }
        }

        /// <summary>
        /// State of one item: whether it is opened, its name, and the star price recorded when it
        /// was unlocked.
        /// </summary>
        [Serializable]
        public class CabinetObjectInfo
        {
            public bool IsOpen;
            public string Name;
            public int Price;
        }

        /// <summary>
        /// Root object saved to and loaded from the active storage, holding one ProfileInfo per
        /// profile name.
        /// </summary>
        [Serializable]
        public class Settings
        {
            public List<ProfileInfo> CabinetData = new();
        }
    }
}
