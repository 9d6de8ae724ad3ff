/*
 * Collects user properties for analytics under fixed snake_case keys, set through write-only
 * properties.
 */
using System.Collections.Generic;

namespace Game.Systems.AnalyticsSystem
{
    public class AnalyticsUserProperties
    {
        private readonly Dictionary<string, object> _userProperties = new Dictionary<string, object>();

        /// <summary>
        /// Each setter overwrites its key, so a key appears only after its setter has run once.
        /// </summary>
        public int LevelProgress { set => _userProperties["level_progress"] = value; }
        public int LifeCount { set => _userProperties["life_count"] = value;}
        public int CurrencyInCoins { set => _userProperties["currency_in_coins"] = value; }
        public int CurrencyInItems { set => _userProperties["currency_in_items"] = value; }
        public int BoostSpeedMultCount { set => _userProperties["boost_speed_mult_count"] = value; }
        public int BoostResourcesMultCount { set => _userProperties["boost_resources_mult_count"] = value; }
        public int BoostHammerCount { set => _userProperties["boost_hammer_count"] = value; }
        
        public Dictionary<string, object> GetDictionary()
        {
            // Returns the live dictionary, not a copy, so later sets show up in it and callers can
            // change it.
            return _userProperties;
        }
    }
}
