/*
 * Loads remote balance patches (per-level time limits, chest item sets and coin prices) and
 * answers lookups that fall back to caller-supplied defaults when a patch has no value. On
 * Initialize a coroutine first reads each patch from its cached file in persistentDataPath. It
 * then requests each patch from the server in turn, waiting for network availability before every
 * request, and fires RemoteSettingsLoadedSignal after all three server steps end. A good download
 * replaces the in-memory patch and rewrites the cache file, while an HTTP error deletes the cache
 * file. Level patches are merged by level number; chest and price patches replace the whole
 * object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Game.Managers.AsyncManager;
using Game.Managers.ChestManager;
using Game.Managers.CurrencyManager;
using Game.Managers.NetworkManager;
using Game.Managers.VersionManager;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;
using Zenject;

namespace Game.Managers.RemoteSettingsManager
{
    public class RemoteSettingsManager : IInitializable
    {
        /// <summary>
        /// Each file name serves both as the cache file under persistentDataPath and as the last
        /// segment of the server path, built as url + version + "/" + name.
        /// </summary>
        public const string PricePatchFileName = "patch_price.json";
        public const string LevelPatchFileName = "patch_level.json";
        public const string ChestPatchFileName = "patch_chest.json";

        /// <summary>
        /// Keys inside each level entry, shared by ParseRemoteLevelSettings and SettingsToJson so
        /// the cache file can be read back.
        /// </summary>
        public const string TimeKey = "level_time";
        public const string GoldKey = "level_gold_time";
        private readonly AsyncManager.AsyncManager _asyncManager;
        private readonly NetworkManager.NetworkManager _networkManager;
        private readonly SignalBus _signalBus;
        private readonly string _url;
        private readonly string _version;

        /// <summary>
        /// Keyed by level number and filled only by merging, so levels from the cache stay unless
        /// the server patch names the same level.
        /// </summary>
        private readonly Dictionary<int, RemoteLevelSettings> _remoteLevelSettings =
            new Dictionary<int, RemoteLevelSettings>();

        /// <summary>
        /// Null until a patch parses; the availability checks and price lookups treat null as
        /// having no patch.
        /// </summary>
        private RemoteChestSettings _remoteChestSettings;
        private RemotePriceSettings _remotePriceSettings;
        
        public RemoteSettingsManager(string url, NetworkManager.NetworkManager networkManager, AsyncManager.AsyncManager asyncManager,
            SignalBus signalBus,
            VersionManagerInstaller.GameVersion version)
        {
            _asyncManager = asyncManager;
            _signalBus = signalBus;
            _networkManager = networkManager;
            _url = url;
            _version = version.Version;
        }

        public void Initialize()
        {
            _asyncManager.StartCoroutine(Loading());
        }

        /// <summary>
        /// The cached loads come first so lookups can return patch values before any server
        /// response arrives. The server steps run one after another, each finishing, network wait
        /// included, before the next begins.
        /// </summary>
        private IEnumerator Loading()
        {
            LoadBalanceCached();
            LoadChestSettingsCached();
            LoadPricesCached();
            yield return LoadBalanceFromServer();
            yield return LoadChestSettingsFromServer();
            yield return LoadPricesSettingsFromServer();
            // Fired only after all three server steps, so listeners that need the final values
            // should wait for this signal.
            _signalBus.Fire<RemoteSettingsLoadedSignal>();
        }

        private IEnumerator LoadPricesSettingsFromServer()
        {
            Debug.Log("Load price patch from server.");
            var assetPath = Application.persistentDataPath + "/" + PricePatchFileName;
            var path = _url + _version + "/" + PricePatchFileName;
            UnityWebRequest currentWebRequest;
            // The loop repeats while the request or its download handler still reports not done.
            // Before each attempt it waits until the network manager reports availability.
            do
            {
                yield return new WaitWhile(() => !_networkManager.IsNetworkAviability());
                currentWebRequest = UnityWebRequest.Get(path);
                yield return currentWebRequest.SendWebRequest();
                // isHttpError covers server status errors such as a missing file; the break keeps
                // that response in currentWebRequest for the check below.
                if (currentWebRequest.isHttpError)
                {
                    Debug.Log("Price patch not found.");
                    break;
                }
            } while (!currentWebRequest.isDone || !currentWebRequest.downloadHandler.isDone);

            // The HTTP error deletes the cache file, but a value read from that file earlier in
            // Loading stays in memory for this run.
            if (currentWebRequest.isHttpError)
            {
                Debug.Log("Price patch not found, remove it locally.");
                File.Delete(assetPath);
            }
            else
            {
                var json = currentWebRequest.downloadHandler.text;
                // A parse failure gives null, which replaces any cached value in memory and skips
                // the save, so the old file stays on disk.
                _remotePriceSettings = ParseRemotePriceSettings(json);
                if (_remotePriceSettings != null)
                {
                    Debug.Log("Price patch applied and saved locally.");
                    SaveRemotePriceSettings(assetPath);
                }
            }

            yield return null;
        }

        private IEnumerator LoadChestSettingsFromServer()
        {
            Debug.Log("Load chest patch from server.");
            var assetPath = Application.persistentDataPath + "/" + ChestPatchFileName;
            var path = _url + _version + "/" + ChestPatchFileName;
            UnityWebRequest currentWebRequest;
            do
            {
                yield return new WaitWhile(() => !_networkManager.IsNetworkAviability());
                currentWebRequest = UnityWebRequest.Get(path);
                yield return currentWebRequest.SendWebRequest();
                if (currentWebRequest.isHttpError)
                {
                    Debug.Log("Chest patch not found.");
                    break;
                }
            } while (!currentWebRequest.isDone || !currentWebRequest.downloadHandler.isDone);

            if (currentWebRequest.isHttpError)
            {
                Debug.Log("Chest patch not found, remove it locally.");
                File.Delete(assetPath);
            }
            else
            {
                var json = currentWebRequest.downloadHandler.text;
                // As with prices, a bad payload sets the field to null and leaves the cache file
                // untouched.
                _remoteChestSettings = ParseRemoteChestSettings(json);
                if (_remoteChestSettings != null)
                {
                    Debug.Log("Chest patch loaded and saved locally.");
                    SaveRemoteChestSettings(assetPath);
                }
            }

            yield return null;
        }

        private void SaveRemoteChestSettings(string assetPath)
        {
            // Writes the same shape FromJSON reads, so the next launch's cached load can parse it.
            File.WriteAllText(assetPath, _remoteChestSettings.ToJson());
        }


        private void SaveRemotePriceSettings(string assetPath)
        {
            File.WriteAllText(assetPath, _remotePriceSettings.ToJson());
        }

        private void LoadChestSettingsCached()
        {
            var assetPath = Application.persistentDataPath + "/" + ChestPatchFileName;

            // Any exception here, including a missing file, is logged and leaves the field
            // unchanged; parse errors are caught inside ParseRemoteChestSettings and give null
            // instead.
            try
            {
                var json = File.ReadAllText(assetPath);


                _remoteChestSettings = ParseRemoteChestSettings(json);
                Debug.Log("Loaded chest patch from previously downloaded file stored on device.");
            }
            catch (Exception)
            {
                Debug.Log("Chest patch on device not found.");
            }
        }

        private void LoadPricesCached()
        {
            var assetPath = Application.persistentDataPath + "/" + PricePatchFileName;

            // Same pattern as the chest cache: read errors are logged, and a payload that does not
            // parse gives null.
            try
            {
                var json = File.ReadAllText(assetPath);
                _remotePriceSettings = ParseRemotePriceSettings(json);
                Debug.Log("Loaded price patch from previously downloaded file stored on device.");
            }
            catch (Exception)
            {
                Debug.Log("Price patch on device not found.");
            }
        }

        private void LoadBalanceCached()
        {
            var assetPath = Application.persistentDataPath + "/" + LevelPatchFileName;
            // A missing file leaves _remoteLevelSettings empty, and a file that fails to parse
            // merges an empty dictionary, with the same effect.
            try
            {
                var json = File.ReadAllText(assetPath);
                var parseRemoteSettings = ParseRemoteLevelSettings(json);
                MergeLevelSettings(_remoteLevelSettings, parseRemoteSettings);
                Debug.Log("Loaded level patch from previously downloaded file stored on device.");
            }
            catch (Exception)
            {
                Debug.Log("Level patch on device not found.");
            }
        }

        private IEnumerator LoadBalanceFromServer()
        {
            var assetPath = Application.persistentDataPath + "/" + LevelPatchFileName;
            var path = _url + _version + "/" + LevelPatchFileName;
            UnityWebRequest currentWebRequest;
            do
            {
                yield return new WaitWhile(() => !_networkManager.IsNetworkAviability());
                currentWebRequest = UnityWebRequest.Get(path);
                yield return currentWebRequest.SendWebRequest();
                if (currentWebRequest.isHttpError)
                {
                    Debug.Log("Level patch not found on server.");
                    break;
                }
            } while (!currentWebRequest.isDone || !currentWebRequest.downloadHandler.isDone);

            // Deleting the file does not remove levels already merged from the cache in this run.
            if (currentWebRequest.isHttpError)
            {
                Debug.Log("Level patch not found, remove it locally.");
                File.Delete(assetPath);
            }
            else
            {
                Debug.Log("Level patch loaded and saved locally.");
                var parsedRemote = ParseRemoteLevelSettings(currentWebRequest.downloadHandler.text);
                // A bad payload parses to an empty dictionary, so the merge changes nothing, but
                // the file is still rewritten from the current dictionary, which then holds only
                // the levels loaded from the cache.
                MergeLevelSettings(_remoteLevelSettings, parsedRemote);
                SaveRemoteLevelSettings(assetPath);
            }

            yield return null;
        }

        public bool IsPriceExists(string productId)
        {
            return _remotePriceSettings != null && _remotePriceSettings.Prices != null &&
                   _remotePriceSettings.Prices.ContainsKey(productId);
        }

        /// <summary>
        /// Example: with Prices {"a": 50}, GetProductPriceInCoins("a", 10) returns 50 and any other
        /// id returns 10.
        /// </summary>
        public int GetProductPriceInCoins(string productId, int defaultValue)
        {
            if (_remotePriceSettings != null && _remotePriceSettings.Prices != null &&
                _remotePriceSettings.Prices.ContainsKey(productId))
            {
                return _remotePriceSettings.Prices[productId];
            }

            return defaultValue;
        }

        /// <summary>
        /// Full and gold times come from the same patch entry, so a level in the patch returns both
        /// remote values and any other level returns the caller's defaults.
        /// </summary>
        public int GetLevelFullTime(int level, int defaultValue)
        {
            if (_remoteLevelSettings.ContainsKey(level))
            {
                Debug.Log("Get full time from remote settings.");
                return _remoteLevelSettings[level].FullTime;
            }

            return defaultValue;
        }

        public int GetLevelGoldTime(int level, int defaultValue)
        {
            if (_remoteLevelSettings.ContainsKey(level))
            {
                Debug.Log("Get gold time from remote settings.");
                return _remoteLevelSettings[level].GoldTime;
            }

            Debug.Log($"Full time default value for level: {level}");
            return defaultValue;
        }

        /// <summary>
        /// Any exception during parsing or item conversion, such as an unknown item name, is logged
        /// and becomes null.
        /// </summary>
        private static RemoteChestSettings ParseRemoteChestSettings(string json)
        {
            try
            {
                return RemoteChestSettings.FromJSON(JSON.Parse(json));
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                return null;
            }
        }

        private static RemotePriceSettings ParseRemotePriceSettings(string json)
        {
            try
            {
                return RemotePriceSettings.FromJSON(JSON.Parse(json));
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                return null;
            }
        }

        /// <summary>
        /// Expected shape: {"levels": {"3": {"level_time": 120, "level_gold_time": 60}}}, which
        /// gives level 3 with FullTime 120 and GoldTime 60. A key that is not an integer, or a time
        /// that is not a number, throws, and the catch clears the whole result, so one bad entry
        /// discards every level.
        /// </summary>
        private static Dictionary<int, RemoteLevelSettings> ParseRemoteLevelSettings(string json)
        {
            var result = new Dictionary<int, RemoteLevelSettings>();
            try
            {
                var topLevel = JSON.Parse(json);
                var levels = topLevel["levels"].AsObject;
                foreach (var levelKey in levels.Keys)
                {
                    
                    var levelNode = levels[levelKey];
                    int levelId;
                    if (!int.TryParse(levelKey, out levelId))
                    {
                        throw new ArgumentException("Error in json file: one of the parameters is broken");
                    }

                    if (!levelNode[TimeKey].IsNumber || !levelNode[GoldKey].IsNumber)
                    {
                        throw new ArgumentException("Error in json file: one of the parameters is broken");
                    }
                    

                    var fullTime = levelNode[TimeKey].AsInt;
                    var goldTime = levelNode[GoldKey].AsInt;
                    result.Add(levelId, new RemoteLevelSettings
                    {
                        Level = levelId, FullTime = fullTime, GoldTime = goldTime
                    });
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                result.Clear();
            }

            return result;
        }

        /// <summary>
        /// Entries in from replace entries in to that have the same level number, and levels only
        /// in to are kept. Example: to holds levels 1 and 2 and from holds 2 and 3; the result
        /// holds 1, 3 and the 2 taken from from.
        /// </summary>
        private static void MergeLevelSettings(Dictionary<int, RemoteLevelSettings> to,
            Dictionary<int, RemoteLevelSettings> from)
        {
            foreach (var settings in @from)
            {
                if (to.ContainsKey(settings.Key))
                {
                    to.Remove(settings.Key);
                }

                to.Add(settings.Key, settings.Value);
            }
        }

        /// <summary>
        /// Write errors are logged and caught here, so a failed level save does not end Loading
        /// before its signal.
        /// </summary>
        private void SaveRemoteLevelSettings(string path)
        {
            try
            {
                File.WriteAllText(path, DictionaryToJson());
            }
            catch (Exception e)
            {
                Debug.Log($"Error save remote patch level: {e.Message}");
            }
        }

        /// <summary>
        /// Builds the cache text by hand in the shape ParseRemoteLevelSettings reads. For level 3
        /// with times 120 and 60 it yields {"levels": {"3": {"level_time": 120, "level_gold_time":
        /// 60}}}, with line breaks between the parts. The Level field is not written because the
        /// key already carries it.
        /// </summary>
        private string DictionaryToJson()
        {
            var levelsJson = "\"levels\": " + DictionaryToJson(_remoteLevelSettings);
            return "{\n" + string.Join(",\n", new[] {levelsJson}) + "\n}";
        }

        private string DictionaryToJson(Dictionary<int, RemoteLevelSettings> dict)
        {
            var entries = dict.Select(d =>
                $"\"{d.Key}\": {'{'}{string.Join(",", new[] {SettingsToJson(d.Value)})}{'}'}");
            return "{\n" + string.Join(",\n", entries) + "\n}";
        }

        private string SettingsToJson(RemoteLevelSettings settings)
        {
            var pairs = new List<string>
            {
                $"\"{TimeKey}\": {settings.FullTime}",
                $"\"{GoldKey}\": {settings.GoldTime}"
            };
            return "\n" + string.Join(",\n", pairs) + "\n";
        }
        
        /// <summary>
        /// Level repeats the dictionary key it is stored under.
        /// </summary>
        private class RemoteLevelSettings
        {
            public int FullTime;
            public int GoldTime;
            public int Level;
        }

        public class RemotePriceSettings
        {
            /// <summary>
            /// Maps product id to price in coins.
            /// </summary>
            public Dictionary<string, int> Prices;

            public string ToJson()
            {
                var json = new JSONObject();
                foreach (var remotePrice in Prices)
                {
                    json.Add(remotePrice.Key, remotePrice.Value);
                }

                return json.ToString();
            }

            /// <summary>
            /// Expects a top-level object whose keys are product ids; each value is converted to
            /// int through SimpleJSON's implicit conversion.
            /// </summary>
            public static RemotePriceSettings FromJSON(JSONNode config)
            {
                var prices = new Dictionary<string, int>();
                var json = config.AsObject;
                foreach (var key in json.Keys)
                {
                    prices.Add(key, json[key]);
                }

                return new RemotePriceSettings {Prices = prices};
            }
        }

        /// <summary>
        /// Same layout as RemotePriceSettings but with float values, read through AsFloat.
        /// </summary>
        public class RemoteCurrencySettings
        {
            public Dictionary<string, float> Currencies;

            public string ToJson()
            {
                var json = new JSONObject();
                foreach (var currency in Currencies)
                {
                    json.Add(currency.Key, currency.Value);
                }

                return json.ToString();
            }

            public static RemoteCurrencySettings FromJson(JSONNode config)
            {
                var currencies = new Dictionary<string, float>();
                var json = config.AsObject;
                foreach (var key in json.Keys)
                {
                    currencies.Add(key, json[key].AsFloat);
                }

                return new RemoteCurrencySettings {Currencies = currencies};
            }
        }

        public class RemoteChestSettings
        {
            /// <summary>
            /// Both lists start empty, so a new instance serializes as empty arrays.
            /// </summary>
            public List<ChestSet> LevelSets             = new List<ChestSet>();
            public List<ChestSet> StarSets              = new List<ChestSet>();

            /// <summary>
            /// Writes {"star": [...], "level": [...]}, where each set is an array of objects
            /// holding "item" (the enum name), "count" and "weight".
            /// </summary>
            public string ToJson()
            {
                var json = new JSONObject();
                json.Add("star", SetsToArray(StarSets));
                json.Add("level", SetsToArray(LevelSets));

                return json.ToString();
            }

            private JSONNode SetsToArray(List<ChestSet> sets)
            {
                var json = new JSONArray();
                foreach (var set in sets)
                {
                    json.Add(SetToArray(set));
                }

                return json;
            }

            private JSONNode SetToArray(ChestSet set)
            {
                var json = new JSONArray();
                foreach (var item in set.ChestItems)
                {
                    json.Add(new JSONObject
                    {
                        {"item", item.ItemType.ToString()},
                        {"count", item.Count},
                        {"weight", item.Weight}
                    });
                }

                return json;
            }

            /// <summary>
            /// Reads the shape ToJson writes. Item names parse case-insensitively, and an unknown
            /// name makes Enum.Parse throw, which ParseRemoteChestSettings turns into null for the
            /// whole patch.
            /// </summary>
            public static RemoteChestSettings FromJSON(JSONNode config)
            {
                var starSets = new List<ChestSet>();
                foreach (var setsNode in config["star"].AsArray.Children)
                {
                    var chestItems = new List<ChestSetItem>();
                    foreach (var itemNode in setsNode.AsArray.Children)
                    {
                        var chestItemType = (ChestSetItemType) Enum.Parse(typeof(ChestSetItemType), itemNode["item"].Value, true);
                        var count = itemNode["count"].AsInt;
                        var weight = itemNode["weight"].AsInt;
                        chestItems.Add(new ChestSetItem
                        {
                            Count = count,
                            ItemType = chestItemType,
                            Weight = weight
                        });
                    }

                    starSets.Add(new ChestSet {ChestItems = chestItems.ToArray()});
                }

                var levelSets = new List<ChestSet>();
                foreach (var setsNode in config["level"].AsArray.Children)
                {
                    var chestItems = new List<ChestSetItem>();
                    foreach (var itemNode in setsNode.AsArray.Children)
                    {
                        var chestItemType = (ChestSetItemType) Enum.Parse(typeof(ChestSetItemType), itemNode["item"].Value, true);
                        var count = itemNode["count"].AsInt;
                        var weight = itemNode["weight"].AsInt;
                        chestItems.Add(new ChestSetItem
                        {
                            Count = count,
                            ItemType = chestItemType,
                            Weight = weight
                        });
                    }

                    levelSets.Add(new ChestSet {ChestItems = chestItems.ToArray()});
                }

                return new RemoteChestSettings
                {
                    LevelSets = levelSets, StarSets = starSets
                };
            }
        }

        #region Chest Sets
        
        /// <summary>
        /// Check this before calling GetLevelChestSets, which reads _remoteChestSettings without a
        /// null check and throws NullReferenceException when no chest patch is loaded.
        /// </summary>
        public bool IsLevelChestSetsAviable()
        {
            return _remoteChestSettings != null && _remoteChestSettings.LevelSets != null && _remoteChestSettings.LevelSets.Count > 0;
        }

        public List<ChestSet> GetLevelChestSets()
        {
            return _remoteChestSettings.LevelSets;
        }

        /// <summary>
        /// Check this before calling GetStarChestSets, which has the same precondition as
        /// GetLevelChestSets.
        /// </summary>
        public bool IsStarChestSetsAviable()
        {
            return _remoteChestSettings != null && _remoteChestSettings.StarSets != null && _remoteChestSettings.StarSets.Count > 0;
        }

        public List<ChestSet> GetStarChestSets()
        {
            return _remoteChestSettings.StarSets;
        }
        #endregion
        #region Currency Values

        /// <summary>
        /// Returns defaultValue as given; currencyType and count do not affect the result.
        /// </summary>
        public float GetCurrencyValue(CurrencyManager.CurrencyManager.CurrencyType currencyType, float count, float defaultValue)
        {
            return defaultValue;
        }
        #endregion
    }
}
