/*
 * Base component for map objects: it registers with the injected align manager on Initialize and
 * unregisters on destroy, exposes its transform and virtual sorting layer to that manager, and
 * forwards Unity's Update into an overridable Tick.
 */
using Game.Managers.AlignManager;
using Game.Systems.VirtualSortingSystem;
using Sirenix.OdinInspector;
using UnityEngine;
using Zenject;

namespace Game.Entities
{
    [DisallowMultipleComponent]
    public class MapEntity : MonoBehaviour, IAlignableEntity,IInitializable
    {
        [Inject]
        protected AlignManager _alignManager = null;
        public EVirtualLayer Layer = EVirtualLayer.Layer5;
        
        
        [DisableInPrefabAssets] 
        public string GoalTag;
        
        public Transform GetTransform()
        {
            return transform;
        }

        public EVirtualLayer GetVirtualSortingLayer()
        {
            return Layer;
        }

        public virtual void OnAligned()
        {
           
        }

        public virtual void Initialize()
        {
            // Needs injection to have filled _alignManager first; subclasses that override
            // Initialize call base to keep this registration.
            _alignManager.Register(this);
        }

        protected virtual void Awake()
        {
     
        }

        protected virtual void Start()
        {
         
        }

        protected virtual void Update()
        {
            Tick();
        }

        protected virtual void Tick()
        {
            
        }
        
        protected virtual void OnDestroy()
        {
            // The null-conditional lets an entity that was never injected be destroyed without
            // throwing.
            _alignManager?.Unregister(this);
        }
    }
}
