// Map layouts and steps shared by the map object tests.
using System;
using System.Collections.Generic;
using Game.Entities.Enums;
using Game.Entities.Interactable;
using Game.Managers.ResourceManager;
using Game.Managers.TaskManager;
using Game.Managers.TaskManager.Signals;
using Game.Tests.Support;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests.Entities.MapObjects
{
    internal static class MapObjectLevel
    {
        /// <summary>
        /// The worker house at (0,0) with its door at (-0,-1) and a hub at (-1.5,-1) beside it; each object gets a waypoint of its own
        /// at its place, linked to the hub, so no object stands on the way to another.
        /// </summary>
        public static Action<Transform> Hub(params (string prefab, string name, float x, float y)[] objects) => Hub("Level/WorkerHouse", objects);

        /// <summary>As Hub, with another house prefab at (0,0).</summary>
        public static Action<Transform> Hub(string house, params (string prefab, string name, float x, float y)[] objects) => wayPoints =>
        {
            var hub = LevelHost.Point(wayPoints, -1.5f, -1, LevelHost.Point(wayPoints, 0, -1));
            LevelHost.Place(house, 0, 0);
            foreach (var (prefab, name, x, y) in objects)
            {
                LevelHost.Point(wayPoints, x, y, hub);
                LevelHost.Place(prefab, x, y).name = name;
            }
        };

        /// <summary>The build with the worker house starting at its state of two workers.</summary>
        public static Action<Transform> WithTwoWorkers(Action<Transform> build) => wayPoints =>
        {
            build(wayPoints);
            UnityEngine.Object.FindObjectOfType<WorkerBuilding>().StartState = 2;
        };

        public static int Count(LevelHost level, EResourceType type) => level.Resolve<ResourceManager>().GetResourceCount(type);

        public static T Find<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();

        /// <summary>Taps the object's current state and runs until its order is removed (done or cancelled); false if no order came or it did not end in time.</summary>
        public static bool Order(LevelHost level, string name, int maxFrames = 60 * 10)
        {
            var target = GameObject.Find(name).GetComponent<ITaskTarget>();
            var removed = false;
            Action<TaskRemovedSignal> onRemoved = s => removed |= s.Task.GetTarget() == target;
            var bus = level.Resolve<SignalBus>();
            bus.Subscribe(onRemoved);
            try
            {
                level.Tap((target as StateController)?.GetCurrentState().GetGameObject() ?? GameObject.Find(name));
                return level.Resolve<TaskManager>().GetTaskForTarget(target) != null && level.RunUntil(() => removed, maxFrames);
            }
            finally
            {
                bus.Unsubscribe(onRemoved);
            }
        }
    }
}
