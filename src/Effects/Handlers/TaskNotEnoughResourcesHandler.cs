/*
 * When a task cannot be created for lack of resources, this finds an interactable that could
 * supply one of the missing resource types and asks it to draw the player's attention. Among the
 * candidates it picks the one that consumes the fewest resource types and calls
 * NotifyCanProvideResources(false) on it. If no candidate qualifies, nothing happens.
 */
using System;
using System.Collections.Generic;
using Game.Entities;
using Game.Entities.Interactable.Interfaces;
using Game.Interfaces;
using Game.Managers.InteractableManager;
using Game.Managers.TaskManager.Signals;
using Zenject;

namespace Game.Effects.Handlers
{
    public class TaskNotEnoughResourcesHandler : IInitializable, IDisposable
    {
        private readonly InteractableManager _interactableManager;
        private readonly SignalBus _signalBus;

        /// <summary>
        /// A scratch list reused across signals, cleared at the start and end of every call.
        /// </summary>
        private List<IInteractableTarget> _tmp = new List<IInteractableTarget>();
        
        public TaskNotEnoughResourcesHandler(InteractableManager interactableManager, SignalBus signalBus)
        {
            _interactableManager = interactableManager;
            _signalBus = signalBus;
        }

        public void Initialize()
        {
            _signalBus.Subscribe<TaskCreationFailedNotEnoughResourcesSignal>(OnTaskCreationFailed);
        }

        private void OnTaskCreationFailed(TaskCreationFailedNotEnoughResourcesSignal signal)
        {
            var resourceStacks = signal.Stacks;
            var task = signal.TaskTarget;
            _tmp.Clear();
            
            
            foreach (var interactableTarget in _interactableManager.GetInteractableTargets())
            {
                if (interactableTarget.IsAvailable() && interactableTarget.IsInteractableOrWorking()
                                                     && interactableTarget  is IResourceAttentionProvider)
                {
                    var provider = (interactableTarget as IResourceAttentionProvider).GetProvidedResourcesForAttention();
                    var foundMutual = false;
                    
                    // Both loops stop at the first resource type shared between the missing stacks
                    // and the provided ones; amounts are not compared. For example, if wood and
                    // stone are missing and the provider offers stone, the match is found at the
                    // second stack.
                    for (var i = 0; i < resourceStacks.Length && !foundMutual; i++)
                    {
                        var stack = resourceStacks[i];

                        for (var j = 0; j < provider.Length && !foundMutual; j++)
                        {
                            var th = provider[j];
                            
                            if (stack.ResourceType == th.ResourceType)
                            {
                                foundMutual = true;
                            }
                        }
                    }

                    if (foundMutual)
                    {
                        _tmp.Add(interactableTarget);
                    }
                }
            }
            
            // Sorts by how many resources each target consumes, fewest first. A pair where either
            // target is not an IResourceConsumer compares as equal, so its order is left to
            // List.Sort, which is not stable.
            _tmp.Sort((x, y) => 
            {
                if (x as IResourceConsumer is IResourceConsumer int1 && y as IResourceConsumer is IResourceConsumer int2)
                {
                    return int1.GetConsumedResources().Length.CompareTo(int2.GetConsumedResources().Length);
                }

                return 0;
            });

            // Only the first candidate after sorting is notified, and only if it implements
            // IPlayerNotifyController.
            if (_tmp.Count > 0)
            {
                (_tmp[0] as IPlayerNotifyController)?.NotifyCanProvideResources(false);
            }
            _tmp.Clear();
        }

        public void Dispose()
        {
            // TryUnsubscribe does not fail if the subscription is already gone.
            _signalBus.TryUnsubscribe<TaskCreationFailedNotEnoughResourcesSignal>(OnTaskCreationFailed);
        }
    }
}
