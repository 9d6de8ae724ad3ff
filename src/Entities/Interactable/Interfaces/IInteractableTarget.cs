/*
 * Contract for an interactable target. It has lifecycle callbacks for start, processing, finish
 * and cancel, availability queries in plain and deadlock-manager variants, a path check, and an
 * optional custom AI pipeline.
 */
using Game.Managers.CancelManager;
using Game.Managers.TaskManager;
using Game.Systems.AISystem;
using Game.Systems.AISystem.Interfaces;
using UnityEngine;

namespace Game.Entities.Interactable.Interfaces {
    public interface IInteractableTarget {
        void OnInteractionStarted ();
        
        void OnInteractionProcessed (string e);
        
        /// <summary>
        /// Calls made through this interface pass multiplier 1 when it is omitted, whatever default
        /// an implementation declares, because C# takes default values from the static type at the
        /// call.
        /// </summary>
        void OnInteractionFinished (int multiplier = 1);
        
        bool IsInteractable ();
        
        bool IsAvailable ();
        
        bool IsPathAvailable ();
        
        bool IsAvailableForDeadlockManager ();
        
        bool IsInteractableOrWorking ();
        
        bool IsInteractableOrWorkingForDeadlockManager ();
        
        GameObject GetGameObject ();

        bool IsProvideCustomPipeline();

        void ProvisionCustomPipeline(AIController aiController, 
                                     Task task, 
                                     IAIFacade aiFacade, 
                                     float multiplier, bool isPrimaryMode);

        void OnInteractionCancelled();

        bool IsLightAvailable();
    }
}
