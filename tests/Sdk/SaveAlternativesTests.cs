/*
 * Checks the two other save managers, built directly from the running container with default
 * settings. PlayerPrefsSaveManager keeps its storages and active choice across a restart.
 * GooglePlaySaveManager, with no signed-in player, starts empty and gives each storage to the
 * social platform service on Save.
 */
using System.Linq;
using Game.Managers.SaveManager.GooglePlayManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.SaveManager.PlayerPrefsManager;
using Game.Tests.Support;
using GooglePlayGames;
using Xunit;

namespace Game.Tests.Sdk
{
    /// <summary>
    /// The two save managers that SaveManagerInstaller leaves unbound, built by the running project
    /// container with their settings as the installer holds them.
    /// </summary>
    public class SaveAlternativesTests
    {
        [Fact]
        public void PlayerPrefsSaves_AreFoundAgainAfterARestart()
        {
            using var game = new GameHost();
            // The bound manager is a different type, so the one below is built separately.
            Assert.False(game.Resolve<ISaveManager>() is PlayerPrefsSaveManager);
            var saves = game.Container.Instantiate<PlayerPrefsSaveManager>(new object[] {new PlayerPrefsSaveManager.Settings()});
            // A new PlayerPrefs manager starts with a single storage named "Player" as the active
            // one.
            Assert.Equal("Player", saves.GetActiveStorageReference().DisplayName);
            var ann = saves.CreateStorage("Ann");
            // Storages are selected by FileName, not by display name.
            saves.SetActiveStorage(ann.FileName);
            saves.GetActiveStorage().SetCurrentLevel(7);
            saves.Save();

            game.Restart();
            // A new manager built after the restart reads back what the first one saved.
            var again = game.Container.Instantiate<PlayerPrefsSaveManager>(new object[] {new PlayerPrefsSaveManager.Settings()});

            Assert.Equal(new[] {"Player", "Ann"}, again.GetAvailableStorageReferences().Select(r => r.DisplayName));
            Assert.Equal("Ann", again.GetActiveStorageReference().DisplayName);
            Assert.Equal(7, again.GetActiveStorage().GetCurrentLevel());
        }

        [Fact]
        public void GooglePlaySaves_WithNoSignedInPlayer_StartEmptyAndHandEachStorageToTheService()
        {
            using var game = new GameHost();
            var service = new PlayGamesSocialPlatform();
            var saves = game.Container.Instantiate<GooglePlaySaveManager>(new object[] {new GooglePlaySaveManager.Settings(), service});
            // With no signed-in player there are no storages and no active storage.
            Assert.Empty(saves.GetAvailableStorageReferences());
            Assert.Null(saves.GetActiveStorage());
            // A storage that is created and then removed leaves the list empty again.
            saves.RemoveStorage(saves.CreateStorage("Bob").FileName);
            Assert.Empty(saves.GetAvailableStorageReferences());

            saves.SetActiveStorage(saves.CreateStorage("Ann").FileName);
            saves.GetActiveStorage().SetCurrentLevel(3);
            saves.Save();

            // Save gives the service the "Ann" storage and then an entry keyed "data", each with a
            // value above zero.
            Assert.Equal(new[] {"Ann", "data"}, service.StandInRefusedSaves.Select(s => s.Key));
            Assert.All(service.StandInRefusedSaves, s => Assert.True(s.Value > 0));
        }
    }
}
