/*
 * Checks the z a map object or worker gets from its y and its virtual layer. The expected values
 * show z = y - 100 on the default layer and z = y - 60 on Layer3. The test places two extra piles,
 * watches a worker's z follow its y while it walks, and then moves a static object and a
 * non-static object to see which one is aligned again.
 */
using System.Linq;
using Game.Entities.Interactable;
using Game.Entities.Worker;
using Game.Managers.WorkerManager;
using Game.Systems.VirtualSortingSystem;
using Game.Tests.Support;
using UnityEngine;
using Xunit;
using static Game.Tests.Entities.Workers.WorkOrderTests;

namespace Game.Tests.Entities
{
    /// <summary>Map objects and workers get their depth from their height and virtual layer.</summary>
    public class DepthSortingTests
    {
        [Fact]
        public void MapObjectsAndWalkingWorkers_AreDrawnFurtherInFront_TheLowerTheyStand_AndTheHigherTheirLayer()
        {
            // Playing comes from WorkOrderTests through the static using. The setup builds the
            // small level and adds two more wood piles.
            using var level = Playing(wayPoints =>
            {
                LevelHost.SmallLevel(wayPoints);
                var rock = LevelHost.Place("Level/WoodPile", -2, 1.5f);
                // Renaming the two added piles keeps them out of the "Wood" filter below, so that
                // filter sees only the small level's own piles.
                rock.name = "Low-layer rock";
                // At y 1.5 on Layer3, the expected z is 1.5 - 60 = -58.5.
                rock.GetComponent<ForwardStateController>().Layer = EVirtualLayer.Layer3;
                var tree = LevelHost.Place("Level/WoodPile", -3, 2);
                tree.name = "Still tree";
                // At y 2 on the default layer, the expected z is 2 - 100 = -98 when the level
                // starts.
                tree.isStatic = true;
            });
            float Z(string name) => GameObject.Find(name).transform.position.z;
            var piles = Object.FindObjectsOfType<ForwardStateController>().Where(p => p.name.StartsWith("Wood")).ToArray();

            // The small level's piles stand at y -0.5, so their z is -100.5.
            Assert.All(piles, p => Assert.Equal(-0.5f - 100, p.transform.position.z));
            Assert.Equal(0f - 100, Object.FindObjectOfType<WorkerBuilding>().transform.position.z);
            Assert.Equal(1.5f - 60, Z("Low-layer rock"));
            Assert.Equal(2f - 100, Z("Still tree"));

            var view = ((WorkerFacade) level.Resolve<WorkerManager>().GetAllWorkers().Single()).WorkerView as WorkerView;
            // Tapping the leftmost pile sends the level's only worker walking, so its z has to be
            // updated while it moves.
            level.Tap(piles.OrderBy(p => p.transform.position.x).First().gameObject);
            // RunUntil with a condition that is never true just runs 10 frames. After each step, z
            // must equal y - 100 to 3 decimal places.
            for (var i = 0; i < 6; i++)
            {
                level.RunUntil(() => false, 10);
                Assert.Equal(view.transform.position.y - 100, view.transform.position.z, 3);
            }

            // A static object is aligned once only; a moved one again at the end of the frame.
            GameObject.Find("Still tree").transform.position = new Vector3(-3, 3, 0);
            GameObject.Find("Low-layer rock").transform.position = new Vector3(-2, 3, 0);
            level.RunUntil(() => false, 1);
            // Both objects were moved to z 0. The static tree keeps z 0, while the rock gets 3 -
            // 60 again after one frame.
            Assert.Equal((0f, 3f - 60), (Z("Still tree"), Z("Low-layer rock")));
        }
    }
}
