/*
 * Drives the profile windows through GameHost and checks the results against the save manager's
 * storage list. The Profiles helper reduces that list to display names. The first test starts with
 * no player-made profile and covers the forced first creation and how the name field filters its
 * input. The second starts at the menu with one profile and uses the window buttons to create,
 * switch and delete profiles, then reach the five-profile cap.
 */
using System.Linq;
using Game.Managers.SaveManager.Interfaces;
using Game.Tests.Support;
using Game.UI.Windows.DifficultySwitchWindow;
using Game.UI.Windows.ProfileWindow;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Windows
{
    public class ProfileTests
    {
        /// <summary>
        /// Names come straight from ISaveManager rather than from the window's rows, so the
        /// assertions check what was stored, not what a list happens to show.
        /// </summary>
        private static string[] Profiles(GameHost game) => game.Resolve<ISaveManager>().GetAvailableStorageReferences().Select(r => r.DisplayName).ToArray();

        [Fact]
        public void FirstProfile_NameSanitised_CannotBeCancelled_ReplacesTheDefaultProfile()
        {
            using var game = new GameHost();
            // A fresh host opens the create window by itself, and the default "Player" entry
            // exists only until the first profile replaces it.
            Assert.True(game.RunUntil(() => game.IsShown<CreateProfileWindow>()));
            Assert.Equal(new[] {"Player"}, Profiles(game));
            Assert.False(game.Find<CreateProfileWindow>("Cancel").activeSelf);
            InputField name = game.Find<CreateProfileWindow>("Name").GetComponent<InputField>();

            name.text = "   ";
            // The field strips characters as soon as its text is set: all three spaces go, and
            // Create refuses the empty name, so the window stays open.
            Assert.Equal("", name.text);
            game.Click<CreateProfileWindow>("Create");
            Assert.True(game.IsShown<CreateProfileWindow>());

            name.text = "Ann Lee!/..";
            // Space, "!" and "/" are dropped while letters and dots stay, so "Ann Lee!/.." becomes
            // "AnnLee..".
            Assert.Equal("AnnLee..", name.text);
            game.Click<CreateProfileWindow>("Create");

            Assert.Equal(new[] {"AnnLee.."}, Profiles(game));
            Assert.Equal("AnnLee..", game.Resolve<ISaveManager>().GetActiveStorageReference().DisplayName);
            Assert.True(game.IsShown<DifficultySwitchWindow>());
            Assert.False(game.Find<DifficultySwitchWindow>("Cancel").activeSelf);
        }

        [Fact]
        public void ProfileWindow_ListsSwitchesAndDeletes_KeepsOne_AndCreatesAtMostFive()
        {
            using var game = WindowKit.AtMenu("Ann");
            var windows = game.Windows();
            var saves = game.Resolve<ISaveManager>();
            // Runs the whole creation flow, ending with Ok on the difficulty window, then settles
            // so pending window changes finish before the caller goes on.
            void Create(string profile)
            {
                windows.Show<ProfileWindow>();
                game.Click<ProfileWindow>("Create");
                game.Find<CreateProfileWindow>("Name").GetComponent<InputField>().text = profile;
                game.Click<CreateProfileWindow>("Create");
                game.Click<DifficultySwitchWindow>("Ok");
                game.Settle();
            }
            Profile Row(string profile) => game.Find<ProfileWindow>("Window/List/Viewport/ProfilesContent").GetComponentsInChildren<Profile>().Single(p => p.PrefabName == profile);

            Create("Bob");
            Assert.Equal("Bob", saves.GetActiveStorageReference().DisplayName);
            // Names are sorted because the order of storage references is not part of what this
            // test checks.
            Assert.Equal(new[] {"Ann", "Bob"}, Profiles(game).OrderBy(n => n));

            windows.Show<ProfileWindow>();
            game.Settle();
            Assert.Equal(new[] {"Ann", "Bob"}, game.Find<ProfileWindow>("Window/List/Viewport/ProfilesContent").GetComponentsInChildren<Profile>().Select(p => p.PrefabName).OrderBy(n => n));
            Program_Click(Row("Ann"));
            game.Click<ProfileWindow>("Change");
            Assert.Equal("Ann", saves.GetActiveStorageReference().DisplayName);
            Assert.False(game.IsShown<ProfileWindow>());
            game.Settle();

            windows.Show<ProfileWindow>();
            game.Click<ProfileWindow>("Delete");
            // Ann was active after the switch; deleting removes it and makes Bob, the only one
            // left, active.
            Assert.Equal(new[] {"Bob"}, Profiles(game));
            Assert.Equal("Bob", saves.GetActiveStorageReference().DisplayName);
            // With one profile left Delete is not interactable, and the extra click below must
            // leave the list unchanged.
            Assert.False(game.Find<ProfileWindow>("Delete").GetComponent<Button>().interactable);
            game.Click<ProfileWindow>("Delete");
            Assert.Equal(new[] {"Bob"}, Profiles(game));
            game.Click<ProfileWindow>("Cancel");
            game.Settle();

            foreach (string profile in new[] {"C", "D", "E", "F"}) Create(profile);
            // Bob plus C to F makes five, and at that count the Create button is no longer
            // interactable.
            Assert.Equal(5, Profiles(game).Length);
            windows.Show<ProfileWindow>();
            Assert.False(game.Find<ProfileWindow>("Create").GetComponent<Button>().interactable);
        }

        private static void Program_Click(Profile row) => Player.Program.Click(row.gameObject);
    }
}
