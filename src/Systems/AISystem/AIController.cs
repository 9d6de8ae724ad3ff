/*
 * Runs one worker's queued AI tasks in order, one at a time, every frame. Callers add tasks with
 * PushTask. Tick starts the head task the first time it sees it and then ticks it. When the task
 * reports done, Tick removes it, stops it and moves straight on to the next task, so several
 * instant tasks can finish in one frame. The injected facade is the worker that every task call
 * receives. Reset drains the queue, and SendEvent reaches only the head task.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Entities.Worker;
using Game.Entities.Worker.Interfaces;
using Game.Helpers;
using Game.Managers.GameManager;
using Game.Managers.InputManager;
using Game.Managers.TaskManager;
using Game.Systems.AISystem.Enums;
using Game.Systems.AISystem.Interfaces;
using Game.Systems.AISystem.Tasks;
using UnityEngine;
using Zenject;

namespace Game.Systems.AISystem
{
    public class AIController : ITickable
    {
        /// <summary>
        /// Set by field injection after construction; this is the facade handed to every Start,
        /// Tick and Stop call.
        /// </summary>
        [Inject] private readonly IAIFacade _aiFacade;
        private readonly Queue<AITask> _queue = new Queue<AITask>();
        private readonly GameManager _gameManager;
        private readonly GamePauseManager _gamePauseManager;

        public AIController(GamePauseManager gamePauseManager, GameManager gameManager)
        {
            _gamePauseManager = gamePauseManager;
            _gameManager = gameManager;
        }
        
        public void Tick()
        {
            // Tasks advance while the game is unpaused, and also during a pause when the game is
            // in the Victory state.
            if (!_gamePauseManager.IsPaused() || _gameManager.GetCurrentState() == GameState.Victory)
            {
                var repeatTask = true;
                // Example: with a function task queued ahead of a move task, the first pass
                // starts, ticks and removes the function task. The loop then repeats at once, so
                // the move task starts and ticks in the same frame. The loop ends when the head
                // task reports unfinished or the queue is empty.
                while (repeatTask)
                {
                    repeatTask = false;
                    if (_queue != null && _queue.Count > 0)
                    {
                        var task = _queue.Peek();
                        if (!task.IsRunning())
                        {
                            task.Start(_aiFacade);
                        }

                        if (task.Tick(_aiFacade))
                        {
                            if (_queue.Count > 0)
                            {
                                _queue.Dequeue();
                                task.Stop(_aiFacade);
                            }

                            repeatTask = true;
                        }
                    }
                }
            }
        }

        private AITask GetCurrentTask()
        {
            return _queue.Count <= 0 ? null : _queue.Peek();
        }

        public float GetLastTimeCurrentTask()
        {
            // Sums LastTime over every queued task, not only the head. For example, a drop task
            // (0.1) and a base task (10) give 10.1. An empty queue gives float.MaxValue.
            var tasks = _queue.ToArray();
            if (tasks.Length > 0)
            {
                var time = 0f;
                tasks.ForEach(x=>time += x.LastTime());
                
                return time;
            }
            return float.MaxValue;
        }

        public void Reset()
        {
            // Only started tasks get Stop; queued tasks that never started are dropped without it.
            while (_queue.Count > 0)
            {
                var task = _queue.Dequeue();
                if (task.IsRunning())
                {
                    task.Stop(_aiFacade);
                }
            }
        }

        public void PushTask(AITask task)
        {
           _queue.Enqueue(task);
        }

        public void SendEvent(string ev)
        {
            var task = GetCurrentTask();
            task?.SendEvent(ev);
        }

        public int GetTaskCount()
        {
            return _queue.Count;
        }
    }
}
