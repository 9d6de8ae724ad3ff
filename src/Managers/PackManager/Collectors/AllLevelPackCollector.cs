/*
 * Builds every level pack up front, numbered 1 to the injected CountPack, and calls the offline
 * loader's Load on each one. Scene and level-settings lookups then ask the packs in list order and
 * take the first answer. A coroutine run through AsyncManager waits until the offline loader stops
 * loading, then swaps the list for one holding only packs whose IsLoad is set. Lookups made before
 * that point still see every pack. When no pack has the requested level, the result is null or the
 * callback is never invoked.
 */
namespace Game.Managers.PackManager.Collectors
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;

	using VersionManager;
	
    using AsyncManager;

	using LevelSettingsManager;
	using Interfaces;
	using UnityEngine;

	using Zenject;

	public class AllLevelPackCollector : IPackCollector, ILevelSettingsProvider, IInitializable
	{
		/// <summary>
		/// Created in Initialize, so the lookup methods need Initialize to have run first; later
		/// replaced wholesale by Verification.
		/// </summary>
		private List<LevelPack> _allPacksList;

        private readonly LevelPack.Factory _levelPackFactory;
		private readonly PackLoaderOfflineService _packLoaderOfflineService;
		private readonly AsyncManager _asyncManager;

		private readonly int _countPack;
		private readonly Game.Managers.VersionManager.VersionManagerInstaller.GameVersion _version;

        public AllLevelPackCollector(
            LevelPack.Factory levelPackFactory,
            PackLoaderOfflineService packLoaderOfflineService,
			AsyncManager asyncManager,
			[Inject(Id="CountPack")] int countPack,
			Game.Managers.VersionManager.VersionManagerInstaller.GameVersion version)
        {
            _levelPackFactory = levelPackFactory;
            _packLoaderOfflineService = packLoaderOfflineService;
			_asyncManager = asyncManager;
			
			_countPack = countPack;
			_version = version;
		}

		public void Initialize()
        {
            _allPacksList = new List<LevelPack>();
            
            // Starts at 1, so the packs made are 1 to _countPack; for example, with CountPack
            // 4 this makes packs 1, 2, 3 and 4.
            for (int i = 1; i <= _countPack; i++)
            {
                // Each pack gets its number and the game's version string, and Load is called on
                // it before it joins the list.
                var levelPack = _levelPackFactory.Create(i, _version.Version, true);
                _packLoaderOfflineService.Load(levelPack);
                _allPacksList.Add(levelPack);
                // A Verification coroutine starts on every pass of the loop, so CountPack
                // coroutines all wait on the same IsLoading flag and each filters the list once
                // loading ends.
                _asyncManager.StartCoroutine(Verification());
                Debug.Log($"load {_allPacksList.Count} pack");
            }
        }

		/// <summary>
		/// Returns the first non-null operation from TryGetLevel in list order, or null when the
		/// list is empty or no pack has the scene.
		/// </summary>
		public AsyncOperation GetCurrentScene(string sceneName)
		{
			AsyncOperation asyncOperation = null;

			foreach (var levelPack in _allPacksList)
			{
				asyncOperation = levelPack.TryGetLevel(sceneName);
				
				if(asyncOperation != null)
					break;
			}

			return asyncOperation;
		}
		
		/// <summary>
		/// Takes the first pack whose TryGetLevelSettings returns an operation and defers the
		/// callback until that operation completes.
		/// </summary>
		public void GetLevelSettings(int level, Action<LevelSettings> callback)
		{
			AsyncOperation asyncOperation = null;

			foreach (var levelPack in _allPacksList)
			{
				asyncOperation = levelPack.TryGetLevelSettings(level);
				
				if(asyncOperation != null)
					break;
			}

			if(asyncOperation == null)
				return;

			asyncOperation.completed += (op) =>
			{
				// The explicit cast throws if the completed operation is not an
				// AssetBundleRequest, and an asset of another type reaches the callback as null.
				AssetBundleRequest request = (AssetBundleRequest) op;
				
				callback(request.asset as LevelSettings);
			};
		}

		public bool ContainsScene(string sceneName)
		{
			return _allPacksList.Any(x => x.ContainsScene(sceneName));
		}

		public bool IsLoadedCurrentLevelPack()
		{
			return true;
		}

		public ECheckingPackState TryLoadNextLevelPack()
		{
			return ECheckingPackState.None;
		}

		public ECheckingPackState TryLoadLevelPack(int level)
		{
			return ECheckingPackState.None;
		}

		public bool IsLoadedAllLevelPacks()
		{
			return true;
		}

		public bool IsLoadingAllLevelPacks()
		{
			return true;
		}

		public void LoadAllLevelPacks()
		{
			return;
		}

		public void SaveSettings()
		{
		}

		IEnumerator Verification()
		{
            while (_packLoaderOfflineService.IsLoading())
            {
                yield return null;
            }

            // Keeps only packs whose IsLoad flag is set, so later lookups skip packs that did not
            // load.
            _allPacksList = _allPacksList.Where(x => x.IsLoad).ToList();
        }
	}
}
