/*
 * Gives the Google Play manager its own serializable storage type, inheriting everything else.
 */
using System;
using Game.Managers.SaveManager.PlayerPrefsManager;

namespace Game.Managers.SaveManager.GooglePlayManager
{
    [Serializable]
    public class GooglePlaySaveStorage : PlayerPrefsSaveStorage
    {

    }
}
