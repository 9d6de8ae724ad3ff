/*
 * Checks map objects that give more than once, or give time or points instead of stock: berries
 * that regrow, an hourglass adding level time, a mana stone adding spell points, and an orchard
 * that lets the player pick its resource. Signals are gathered into lists, so both the number of
 * payouts and their values are asserted. The berries' current state is cast to RestoreableState
 * once and kept, so its IsRestore and IsReady can be read while it regrows.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Entities.Enums;
using Game.Entities.Interactable;
using Game.Entities.Interactable.States;
using Game.Managers.ResourceManager;
using Game.Managers.SpellManager;
using Game.Managers.TimeManager.Signals;
using Game.Tests.Support;
using Game.UI.SelectableResources;
using Player;
using UnityEngine;
using Xunit;
using Zenject;
using static Game.Tests.Entities.MapObjects.MapObjectLevel;
using static Game.Tests.Entities.Workers.WorkOrderTests;

namespace Game.Tests.Entities.MapObjects
{
    /// <summary>Restoreables: map objects that give again after regrowing, time, spell points or a resource the player picks.</summary>
    public class RestoreableTests
    {
        [Fact]
        public void Restoreables_GiveAgainOnceRegrown_LevelTime_SpellPoints_AndTheResourceThePlayerPicks()
        {
            using var level = Playing(Hub(("Level/Berries", "Berries", -3, -1), ("Level/Hourglass", "Hourglass", -3, -2.5f),
                ("Level/ManaStone", "ManaStone", -1.5f, -2.5f), ("Level/Orchard", "Orchard", -0.2f, -2.5f)));
            var bus = level.Resolve<SignalBus>();
            var extraTime = new List<float>();
            var spellPoints = new List<int>();
            bus.Subscribe<IncreaseLevelTimeSignal>(s => extraTime.Add(s.Value));
            bus.Subscribe<IncreaseSpellPointSignal>(s => spellPoints.Add(s.Point));
            var berries = Find<StateController>("Berries");
            var bush = (RestoreableState) berries.GetCurrentState();
            // The Bush child's children are the looks in order; index 2 turns active during
            // regrowth and index 0 once the bush is ready again.
            var looks = berries.transform.Find("Bush").Cast<Transform>().ToArray();

            var food = Count(level, EResourceType.Food);
            // One order switches the berries to restoring and blocks orders, then brings 2 food;
            // once regrown, a second order brings 2 more.
            Assert.True(Order(level, "Berries"));
            Assert.True(bush.IsRestore());
            Assert.False(berries.IsInteractable());
            Assert.True(level.RunUntil(() => Count(level, EResourceType.Food) == food + 2, 60 * 3));
            Assert.True(level.RunUntil(() => looks[2].gameObject.activeSelf, 60 * 3));
            Assert.True(level.RunUntil(() => bush.IsReady() && looks[0].gameObject.activeSelf, 60 * 3));
            Assert.True(Order(level, "Berries"));
            Assert.True(level.RunUntil(() => Count(level, EResourceType.Food) == food + 4, 60 * 3));

            Assert.True(Order(level, "Hourglass"));
            // The hourglass sends one signal adding 10 to level time, and the mana stone one
            // signal of 3 spell points.
            Assert.Equal(new[] {10f}, extraTime);
            Assert.True(Order(level, "ManaStone"));
            Assert.Equal(new[] {3}, spellPoints);

            // The orchard asks which of its two resources to pick, and the worker brings only that one.
            var wood = Count(level, EResourceType.Wood);
            food = Count(level, EResourceType.Food);
            level.Tap(GameObject.Find("Orchard"));
            // Only active selection buttons count; GetType here is the button's own method
            // returning its resource type, hiding object.GetType.
            var choice = Object.FindObjectsOfType<UISelectableResourcesButton>().Where(b => b.gameObject.activeInHierarchy).ToArray();
            Assert.Equal(new[] {EResourceType.Food, EResourceType.Wood}, choice.Select(b => b.GetType()).OrderBy(t => t));
            // Clicking the wood button hides every button; only wood rises, by 3, while food stays
            // the same.
            Program.Click(choice.Single(b => b.GetType() == EResourceType.Wood).gameObject);
            Assert.DoesNotContain(Object.FindObjectsOfType<UISelectableResourcesButton>(), b => b.gameObject.activeInHierarchy);
            Assert.True(level.RunUntil(() => Count(level, EResourceType.Wood) == wood + 3, 60 * 5));
            Assert.Equal(food, Count(level, EResourceType.Food));
        }
    }
}
