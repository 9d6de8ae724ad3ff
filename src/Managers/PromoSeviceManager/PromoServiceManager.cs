/*
 * Downloads a promo XML feed and keeps the game entries that match the portal and language in the
 * local cfg/main.ini. It fetches a thumbnail for each entry and fires PromoLoadedSignal once at
 * least one thumbnail is loaded. Start runs the Load coroutine with the URL that Zenject injected.
 * Construct supplies the dependencies. Textures are first looked up in a disk cache keyed by an
 * MD5 of each entry, then requested as JPEG, then as PNG for any still missing, and new downloads
 * are written back to the cache. A date attribute on the feed root clears the whole cache when its
 * value changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Game.Helpers;
using Game.Managers.AsyncManager;
using Game.Managers.ConfigurationManager;
using Game.Managers.GameManager;
using Game.UI.LogoLoader;
using UnityEngine;
using Zenject;

namespace Game.Managers.PromoSeviceManager
{
    public class PromoServiceManager : MonoBehaviour
    {
        /// <summary>
        /// Set only when Load finishes with at least one textured entry; it stays false on any
        /// failure.
        /// </summary>
        public bool isReady;
        /// <summary>
        /// Holds only entries whose texture loaded; it stays null until Load succeeds.
        /// </summary>
        public GameDefinition[] gameDefinitions = null;

        private Game.Managers.ConfigurationManager.ConfigurationManager _configurationManager;

        private SignalBus _signalBus;

        private Game.Managers.GameManager.GameManager _gameManager;

        /// <summary>
        /// Feed URL, bound by PromoServiceManagerInstaller to this class alone.
        /// </summary>
        [Inject] private string _url;

        /// <summary>
        /// A struct, so changing a copy taken from a list does not change the list; Load rebuilds
        /// entries and assigns them back by index for that reason.
        /// </summary>
        public struct GameDefinition
        {
            public string jpegUrl;
            public string pngUrl;
            public string link;
            public string name;

            public Texture2D loadedTexture;

            /// <summary>
            /// Cache key built from name, link and png URL. The jpeg URL is derived from the png
            /// URL, so it adds nothing to the key.
            /// </summary>
            public string GetMD5Hash()
            {
                using (var md5Hash = MD5.Create())
                {
                    return GetMd5Hash(md5Hash, name + link + pngUrl);
                }
            }
        }

        /// <summary>
        /// Renders the 16-byte hash as 32 lowercase hex characters, which can be used directly as a
        /// file name.
        /// </summary>
        private static string GetMd5Hash(MD5 md5Hash, string input)
        {
            byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));
            var sBuilder = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }

            return sBuilder.ToString();
        }

        private void Start()
        {
            BetterStreamingAssets.Initialize();
            StartCoroutine(Load(_url));
        }

        [Inject]
        public void Construct(
            Game.Managers.ConfigurationManager.ConfigurationManager configurationManager,
            SignalBus signalBus,
            Game.Managers.AsyncManager.AsyncManager asyncManager,
            Game.Managers.GameManager.GameManager gameManager)
        {
            _gameManager = gameManager;
            _configurationManager = configurationManager;
            _signalBus = signalBus;
        }

        /// <summary>
        /// Returns the text between the first and second '=' of the first line whose part before
        /// '=' equals section exactly, so "lang=en" gives "en". There is no trimming, so "lang =
        /// en" does not match. Returns null when no line matches.
        /// </summary>
        public string GetConfigValue(string[] lines, string section)
        {
            foreach (var line in lines)
            {
                if (line.Split('=')[0] == section)
                {
                    return line.Split('=')[1];
                }
            }
            return null;
        }

        private IEnumerator Load(string url)
        {
            // Polls once per frame before the download starts.
            while (!Caching.ready &&
                   (_gameManager.GetCurrentState() != GameState.Menu ||
                    (_gameManager.GetCurrentState() != GameState.Map))
            )
            {
                yield return null;
            }

            var www = new WWW(url);
            yield return www;

            // On a download error nothing further happens: gameDefinitions and isReady keep their
            // previous values and no signal is fired.
            if (string.IsNullOrEmpty(www.error))
            {

                if (!BetterStreamingAssets.FileExists("cfg/main.ini"))
                {
                    Debug.Log("Config main.ini not found.");
                    yield break;
                }
                string[] lines = BetterStreamingAssets.ReadAllLines("cfg/main.ini");
                if (lines.Length == 0)
                {
                    yield break;
                }
                // portal selects the publisher branch of the feed, lang selects the language under
                // it, and game_name names an entry to leave out.
                string language = GetConfigValue(lines, "lang");
                string publisher = GetConfigValue(lines, "portal");
                string skipGame = GetConfigValue(lines, "game_name");



                var xmlDocument = new XmlDocument();
                // With no resolver, the document cannot pull in external DTDs or entities while
                // parsing.
                xmlDocument.XmlResolver = null;
                xmlDocument.LoadXml(www.text);

                var promoNode = xmlDocument.SelectSingleNode("/promo");

                // The date value works as a cache version stored in PlayerPrefs; a new value
                // deletes every cached texture so that all thumbnails are fetched again.
                if (promoNode.Attributes["date"] != null)
                {
                    var invalidationValue = promoNode.Attributes["date"].InnerText;
                    if (invalidationValue != PlayerPrefs.GetString("promo_date"))
                    {
                        PlayerPrefs.SetString("promo_date", invalidationValue);
                        ResetCache();
                    }
                }

                // For example, portal=p and lang=en select /promo/publishers/p/en/game.
                var gameNodes =
                    xmlDocument.SelectNodes($"/promo/publishers/{publisher}/{language}/game");

                var definitions = new List<GameDefinition>();
                foreach (XmlNode gameNode in gameNodes)
                {
                    if (gameNode.Attributes["name"] != null
                        && gameNode.Attributes["image"] != null
                        && gameNode.Attributes["link"] != null)
                    {
                        string name = gameNode.Attributes["name"].InnerText;
                        string imageUrl = gameNode.Attributes["image"].InnerText;
                        string link = gameNode.Attributes["link"].InnerText;

                        // The entry naming this game is skipped after both names are trimmed and
                        // lower-cased.
                        if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(imageUrl) &&
                            !string.IsNullOrEmpty(link) && name.ToLower().Trim() != skipGame.ToLower().Trim())
                        {
                            // Replaces every ".png" in the URL; if there is none, the JPEG and PNG
                            // URLs are the same and the fallback request repeats the same URL.
                            string jpegUrl = imageUrl.Replace(".png", ".jpg");

                            definitions.Add(
                                new GameDefinition
                                {
                                    name = name,
                                    jpegUrl = jpegUrl,
                                    pngUrl = imageUrl,
                                    link = link,
                                    loadedTexture = null
                                }
                            );
                        }
                    }
                }

                if (definitions.Count > 0)
                {
                    for (int i = 0; i < definitions.Count; i++)
                    {
                        var definition = definitions[i];
                        var gameDefinitionHash = definition.GetMD5Hash();

                        if (CheckTextureCache(gameDefinitionHash))
                        {
                            // Cached entries get their texture here, so the download loops below
                            // skip them.
                            definitions[i] = new GameDefinition()
                            {
                                jpegUrl = definitions[i].jpegUrl,
                                pngUrl = definitions[i].pngUrl,
                                link = definitions[i].link,
                                name = definitions[i].name,
                                loadedTexture = LogoLoader.LoadTexturePNG(gameDefinitionHash,
                                    TextureFormat.ARGB32, true) as Texture2D
                            };
                        }
                    }

                    // This list stays index-aligned with definitions, using null for cached
                    // entries, because the loop that follows reads asyncLoadersJpeg[i].
                    var asyncLoadersJpeg = new List<WWW>();

                    foreach (var definition in definitions)
                    {
                        if (definition.loadedTexture == null)
                            asyncLoadersJpeg.Add(new WWW(definition.jpegUrl));
                        else
                            asyncLoadersJpeg.Add(null);
                    }

                    // Every request is created before any wait, so the downloads run concurrently
                    // while the coroutine waits for them one after another.
                    foreach (var asyncLoaderJpeg in asyncLoadersJpeg)
                    {
                        if (asyncLoaderJpeg != null)
                        {
                            yield return asyncLoaderJpeg;
                        }
                    }

                    for (int i = 0; i < definitions.Count; i++)
                    {
                        if (asyncLoadersJpeg[i] != null && string.IsNullOrEmpty(asyncLoadersJpeg[i].error))
                        {
                            definitions[i] = new GameDefinition()
                            {
                                jpegUrl = definitions[i].jpegUrl,
                                pngUrl = definitions[i].pngUrl,
                                link = definitions[i].link,
                                name = definitions[i].name,
                                loadedTexture = asyncLoadersJpeg[i].texture
                            };
                        }
                    }

                    // load PNG if failed
                    var asyncLoadersPng = new List<WWW>();

                    // Only entries whose JPEG request failed, or returned nothing, are retried
                    // with the original PNG URL.
                    foreach (var definition in definitions)
                    {
                        if (definition.loadedTexture == null)
                            asyncLoadersPng.Add(new WWW(definition.pngUrl));
                        else
                            asyncLoadersPng.Add(null);
                    }

                    foreach (var asyncLoaderJpeg in asyncLoadersPng)
                    {
                        if (asyncLoaderJpeg != null)
                        {
                            yield return asyncLoaderJpeg;
                        }
                    }

                    for (int i = 0; i < definitions.Count; i++)
                    {
                        if (asyncLoadersPng[i] != null && string.IsNullOrEmpty(asyncLoadersPng[i].error))
                        {
                            definitions[i] = new GameDefinition()
                            {
                                jpegUrl = definitions[i].jpegUrl,
                                pngUrl = definitions[i].pngUrl,
                                link = definitions[i].link,
                                name = definitions[i].name,
                                loadedTexture = asyncLoadersPng[i].texture
                            };
                        }
                    }

                    // Only textures not yet on disk are saved, re-encoded as PNG under their hash.
                    for (int i = 0; i < definitions.Count; i++)
                    {
                        if (definitions[i].loadedTexture != null)
                        {
                            var definition = definitions[i];

                            if (!CheckTextureCache(definition.GetMD5Hash()))
                            {
                                definition = definitions[i];
                                UpdateTextureCache(definition.GetMD5Hash(), definitions[i].loadedTexture);
                            }
                        }
                    }

                    // Entries with no texture from cache, JPEG or PNG are dropped here.
                    var list = definitions.Where(x => x.loadedTexture != null).ToList();

                    gameDefinitions = list.ToArray();
                    if (gameDefinitions.Length > 0)
                    {
                        isReady = true;
                        _signalBus.Fire<PromoLoadedSignal>();
                    }
                }
            }
        }

        /// <summary>
        /// Asks the Android runtime, through the current Unity activity, for the app's internal
        /// files directory.
        /// </summary>
        private static string GetAndroidFilesPath()
        {
            using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    var context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
                    var files = context.Call<AndroidJavaObject>("getFilesDir");
                    return files.Call<String>("getCanonicalPath");
                }
            }
        }

        /// <summary>
        /// Creates the fixed subfolder under persistentDataPath the first time it is requested.
        /// </summary>
        public static string GetSaveDirectory()
        {
            var path = Application.persistentDataPath;

            path = Path.Combine(path, "ZentevelStudio/AlexisAlmighty1/");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }

        private string GetAssetPath() => Path.Combine(GetSaveDirectory(), ".promocache");

        /// <summary>
        /// Deletes the cache folder recursively; the next UpdateTextureCache call recreates it.
        /// </summary>
        private void ResetCache()
        {
            if (Directory.Exists(GetAssetPath()))
            {
                Directory.Delete(GetAssetPath(), true);
            }
        }

        private bool CheckTextureCache(string key) => File.Exists(GetCachePath(key));

        private void UpdateTextureCache(string key, Texture2D texture)
        {
            if (!Directory.Exists(GetAssetPath()))
            {
                Directory.CreateDirectory(GetAssetPath());
            }

            var textureData = texture.EncodeToPNG();
            File.WriteAllBytes(GetCachePath(key), textureData);
        }

        private string GetCachePath(string key) => Path.Combine(GetAssetPath(), key);
    }
}
