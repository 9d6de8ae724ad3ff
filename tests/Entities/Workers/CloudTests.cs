/*
 * Runs a mouse-driven level in which clicking a geyser has a worker wake it, which adds a
 * cloud-type worker that carries out watering orders on dry fields. The test logs task status
 * changes by target name and clicks the far field. It waits for the geyser to pass through state 2
 * back to 1 while the cloud is free, then clicks the cloud itself and checks that it waters the
 * nearer field.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Entities.Enums;
using Game.Entities.Interactable;
using Game.Managers.TaskManager.Signals;
using Game.Managers.WorkerManager;
using Game.Tests.Support;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests.Entities.Workers
{
    /// <summary>Clouds: a geyser woken by a worker makes a cloud that rains on dry fields and rests in the geyser between showers.</summary>
    public class CloudTests
    {
        [Fact]
        public void AWokenGeyser_MakesACloud_ThatWatersATappedField_RestsInTheGeyser_AndWatersTheFieldNearestItWhenTapped()
        {
            // The geyser at (-3,0) on the way left of the door; a field at (-1.5,-3) and one nearer the geyser at (-3,-3), each on its own way.
            using var level = new MouseLevel(wayPoints =>
            {
                // LeftOfTheDoor gives the way and its end point; the near field's point hangs off
                // the end, the far field's off the way.
                var (way, end) = LevelHost.LeftOfTheDoor(wayPoints);
                LevelHost.Point(wayPoints, -3, -2.5f, end);
                LevelHost.Point(wayPoints, -1.5f, -2.5f, way);
                LevelHost.Place("Level/Geyser", -3, 0).name = "Geyser";
                LevelHost.Place("Level/DryField", -1.5f, -3).name = "FarField";
                LevelHost.Place("Level/DryField", -3, -3).name = "NearField";
            });
            var log = new List<string>();
            level.Resolve<SignalBus>().Subscribe<TaskStatusChangedSignal>(s => log.Add(s.ETaskStatus + " " + s.Task.GetTarget().GetGameObject().name));
            var geyser = GameObject.Find("Geyser").GetComponent<Geyser>();
            // A watered field is no longer interactable, so watering is read from that flag.
            bool Watered(string field) => !GameObject.Find(field).GetComponent<ForwardStateController>().IsInteractable();

            level.Click(geyser.transform.position);
            Assert.True(level.RunUntil(() => level.Resolve<WorkerManager>().GetAllWorkers().Any(w => w.GetWorkerType() == EWorkerType.Cloud), 60 * 10));
            var cloud = level.Resolve<WorkerManager>().GetAllWorkers().Single(w => w.GetWorkerType() == EWorkerType.Cloud);
            // The first cloud is named with the index 0.
            Assert.Equal("Cloud0", cloud.GetGameObject().name);

            level.Click(GameObject.Find("FarField").transform.position);
            Assert.True(level.RunUntil(() => Watered("FarField"), 60 * 10), string.Join(", ", log));
            // The geyser reaching state 2 and then 1 marks the cloud going back to rest in it; the
            // two waits run in that order.
            Assert.True(level.RunUntil(() => geyser.GetCurrentStateIndex() == 2, 60 * 5));
            Assert.True(level.RunUntil(() => geyser.GetCurrentStateIndex() == 1, 60 * 5));
            Assert.Equal(EWorkerState.Free, cloud.GetWorkerState());

            // Clicking the cloud, a little above its origin, names no field; NearField is the one
            // expected to be watered.
            level.Click(cloud.GetGameObject().transform.position + Vector3.up * 0.3f);
            Assert.True(level.RunUntil(() => Watered("NearField"), 60 * 10), string.Join(", ", log));
        }
    }
}
