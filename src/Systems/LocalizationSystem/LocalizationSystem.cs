/*
 * Stores every localization asset as a key-to-text dictionary keyed by asset Id, and serves
 * lookups from the currently selected one. The constructor parses all assets and provisionally
 * selects the first. Initialize then picks the language from the "main" config file, else from the
 * OS language, else the default, and may let the active save storage remap it. Every successful
 * SelectAsset fires LocalizationChangedSignal so listeners can refresh their text.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Managers.ConfigurationManager;
using Game.Managers.SaveManager.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.Systems.LocalizationSystem
{
    public class LocalizationSystem : IInitializable
    {
        private readonly ConfigurationManager _configurationManager;
        private readonly string _defaultId;
        private readonly ISaveManager _saveManager;
        private readonly SignalBus _signalBus;
        private string _currentId;

        private readonly Dictionary<string, Dictionary<string, string>> _parsedAssets =
            new Dictionary<string, Dictionary<string, string>>();
        
        private readonly Dictionary<string, string> _languagesDictionary = new Dictionary<string, string>
        {
            {"russian", "ru"},
            {"french", "fr"},
            {"spanish", "es"},
            {"dutch", "nl"},
            {"portuguese", "pt"},
            {"german", "de"},
            {"english", "en"},
            {"italian", "it"},
        };

        public LocalizationSystem(
            LocalizationAsset[] assets,
            ISaveManager saveManager,
            string defaultId,
            SignalBus signalBus, ConfigurationManager configurationManager)
        {
            _saveManager = saveManager;
            _defaultId = defaultId;
            _signalBus = signalBus;
            _configurationManager = configurationManager;
            foreach (LocalizationAsset asset in assets)
            {
                // Zip pairs Keys and Values by position and stops at the shorter array, so
                // unmatched trailing entries are dropped. A repeated key makes ToDictionary throw,
                // and a repeated asset Id makes the Add below throw.
                Dictionary<string, string> parsedAsset = asset.Keys.Zip(asset.Values, (k, v) => new {k, v})
                    .ToDictionary(pair => pair.k, pair => pair.v);
                _parsedAssets.Add(asset.Id, parsedAsset);
            }

            // With no assets, _currentId stays null, and the lookup methods then throw because the
            // dictionary indexer rejects a null key.
            if (assets.Length > 0)
            {
                _currentId = assets[0].Id;
            }
        }

        public void Initialize()
        {
            if (_configurationManager.FileExists("main"))
            {
                string language = _configurationManager.GetValue("main","main","language").GetString();
                // The saved language is used only when it names a loaded asset Id; otherwise
                // detection falls through to the OS language.
                if (!string.IsNullOrEmpty(language) && _parsedAssets.ContainsKey(language))
                {
                    SelectAsset(language);
                    return;
                }
            }
            string systemId;
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Russian: 
                    systemId = "ru"; 
                    break;
                case SystemLanguage.French: 
                    systemId = "fr";
                    break;
                case SystemLanguage.Spanish: 
                    systemId = "es";
                    break;
                case SystemLanguage.Italian: 
                    systemId = "it";
                    break;
                case SystemLanguage.Dutch: 
                    systemId = "nl";
                    break;
                case SystemLanguage.Portuguese: 
                    systemId = "pt";
                    break;
                case SystemLanguage.German: 
                    systemId = "de";
                    break;
                case SystemLanguage.English: 
                    systemId = "en";
                    break;
                default: 
                    systemId = _defaultId;
                    break;
            }
            // An OS language with no loaded asset, such as "de" when only "en" and "ru" exist,
            // falls back to the default id.
            if (!_parsedAssets.ContainsKey(systemId))
            {
                systemId = _defaultId;
            }
            // When an active storage exists, its GetLocalizationAssetId answer for systemId is
            // used unless it is null; with no storage, the detected id is used directly.
            SelectAsset(_saveManager.GetActiveStorage()?.GetLocalizationAssetId(systemId) ?? systemId);
        }
        
        public void SelectAsset(string id)
        {
            Debug.Log("Select localization id: " + id);
            // Unknown ids are logged but ignored: the current language stays and no signal fires.
            if (_parsedAssets.ContainsKey(id))
            {
                _currentId = id;
                _signalBus.Fire<LocalizationChangedSignal>(new LocalizationChangedSignal());
            }
        }

        public string _(string key)
        {
            // A missing key is logged and the key itself is returned, so untranslated text shows
            // its key instead of failing.
            if (_parsedAssets[_currentId].ContainsKey(key))
            {
                return _parsedAssets[_currentId][key];
            }
            else
            {
                Debug.LogError("Key " + key + " no found in localization");
                return key;
            }
        }

        public string _(string key, params string[] args)
        {
            string result = _(key);
            for (int i = 0; i < args.Length; i++)
            {
                // Numbered placeholders are swapped by plain text replacement. For example, "Level
                // {0} of {1}" with args "3" and "10" gives "Level 3 of 10"; other braces are left
                // as they are.
                result = result.Replace($"{{{i}}}", args[i]);
            }

            return result;
        }

        public string CurrentLocalization()
        {
            return _currentId;
        }

        public bool IsLocalized(string key)
        {
            return _parsedAssets[_currentId].ContainsKey(key);
        }
    }
}
