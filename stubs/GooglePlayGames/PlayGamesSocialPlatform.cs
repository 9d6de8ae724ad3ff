// Stand-in for the Google Play Games saved-game service (GooglePlayGames plugin) behind the game's ISocialPlatform: never signed in, logs what it is given, keeps nothing.
using System.Collections.Generic;
using Game.Managers.SocialPlatformManager.Interfaces;
using UnityEngine;

namespace GooglePlayGames
{
    /// <summary>
    /// No account signs in here, so the service holds no saved games: HasKey is false, Load hands
    /// back no data, and Save is refused. Each call is logged with the prefix "[PlayGames]"; the
    /// refused saves are listed in StandInRefusedSaves for tests.
    /// </summary>
    public class PlayGamesSocialPlatform : ISocialPlatform
    {
        private readonly List<KeyValuePair<string, int>> _refusedSaves = new List<KeyValuePair<string, int>>();

        public bool IsAuthenticated
        {
            get { return false; }
        }

        /// <summary>Stand-in only: each refused save as (save name, byte count), oldest first.</summary>
        public IReadOnlyList<KeyValuePair<string, int>> StandInRefusedSaves
        {
            get { return _refusedSaves.AsReadOnly(); }
        }

        public void Load(string saveName, out byte[] output)
        {
            Debug.Log($"[PlayGames] Load {saveName}: not signed in, no data");
            output = null;
        }

        public void Save(string saveName, byte[] info)
        {
            var length = info == null ? 0 : info.Length;
            _refusedSaves.Add(new KeyValuePair<string, int>(saveName, length));
            Debug.Log($"[PlayGames] Save {saveName} ({length} bytes): not signed in, not stored");
        }

        public bool HasKey(string s)
        {
            Debug.Log($"[PlayGames] HasKey {s}: not signed in");
            return false;
        }
    }
}
