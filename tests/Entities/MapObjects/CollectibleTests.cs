/*
 * Checks collectibles: a finished star pile job leaves a star whose spell points arrive exactly
 * once, whether the star flies off by itself or is tapped mid-hop, and a puzzle piece clicked
 * through a MouseLevel is recorded for the active save profile and then fades. Spell point signals
 * go into a list so that the number of payouts is checked as well as their value.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Entities.GameItem;
using Game.Managers.SpellManager;
using Game.Tests.Support;
using UnityEngine;
using Xunit;
using Zenject;
using static Game.Tests.Entities.MapObjects.MapObjectLevel;
using static Game.Tests.Entities.Workers.WorkOrderTests;

namespace Game.Tests.Entities.MapObjects
{
    /// <summary>Collectibles: stars that a finished job leaves on a level with spells, worth spell points, and hidden puzzle pieces.</summary>
    public class CollectibleTests
    {
        /// <summary>
        /// Returns the one star active in the hierarchy, or null when none is showing; inactive
        /// stars are ignored, and SingleOrDefault throws if two are active at once.
        /// </summary>
        private static StarSpellPoints Star() => Object.FindObjectsOfType<StarSpellPoints>().SingleOrDefault(s => s.gameObject.activeInHierarchy);

        [Fact]
        public void AFinishedJobLeavesAStar_ThatHopsAndFliesToTheSpellBar_OrIsCollectedOnceWhenTappedMidHop()
        {
            using var level = Playing(Hub(("Level/StarPile", "Pile 1", -3, -1), ("Level/StarPile", "Pile 2", -3, -2.5f)), "LevelSettings/GameplaySettings");
            var points = new List<int>();
            level.Resolve<SignalBus>().Subscribe<IncreaseSpellPointSignal>(s => points.Add(s.Point));

            Assert.True(Order(level, "Pile 1"));
            var star = Star();
            Assert.NotNull(star);
            // The star appears within about one unit of the pile at (-3,-1).
            Assert.True(Vector2.Distance(new Vector2(-3, -1), star.GetPosition()) <= 1.01f);
            Assert.True(level.RunUntil(() => Star() == null, 70));
            Assert.Equal(new[] {2}, points);

            points.Clear();
            Assert.True(Order(level, "Pile 2"));
            // After 10 steps the star is mid-hop; tapping it and running 60 more steps still
            // yields a single payout of 2.
            level.RunUntil(() => false, 10);
            level.Tap(Star().gameObject);
            level.RunUntil(() => false, 60);
            Assert.Null(Star());
            Assert.Equal(new[] {2}, points);
        }

        [Fact]
        public void AHiddenPuzzlePiece_ClickedWithTheMouse_IsCollectedForTheProfilesLevel_AndFades()
        {
            using var level = new MouseLevel(wayPoints =>
            {
                LevelHost.SmallLevel(wayPoints);
                LevelHost.Place("Level/PuzzlePart", 2, 1).name = "Piece";
            });
            var puzzles = level.Game.Resolve<Game.Managers.PuzzleManager.PuzzleManager>();
            var profile = level.Game.Resolve<Game.Managers.SaveManager.Interfaces.ISaveManager>().GetActiveStorageReference().DisplayName;
            var piece = GameObject.Find("Piece");
            // The collected flag is looked up by the profile's display name and level 3, and it is
            // unset before the click.
            Assert.False(puzzles.CheckPuzzleCollectedOnLevel(profile, 3));

            level.Click(piece.transform.position);

            Assert.True(puzzles.CheckPuzzleCollectedOnLevel(profile, 3));
            // Once collected, the piece's collider is off, and its sprite alpha reaches 0 within
            // 70 steps.
            Assert.False(piece.GetComponent<Collider2D>().enabled);
            Assert.True(level.RunUntil(() => piece.GetComponent<SpriteRenderer>().color.a == 0, 70));
        }
    }
}
