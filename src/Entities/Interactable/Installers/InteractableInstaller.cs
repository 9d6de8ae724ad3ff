/*
 * Sets up one interactable object in its Zenject container. It binds the object's states and state
 * controller, outline and input handlers, and availability, spell, light and bonus handlers. It
 * also declares the object's signals and binds material animation, highlighting and, optionally,
 * Spine animation pausing. Subclasses change the setup by overriding BindController,
 * BindOutlineHandler or BindInputHandler, or by clearing PauseAnimationsWhenGamePaused before
 * calling the base InstallBindings.
 */
using System.Linq;
using Game.Entities.Interactable.Handlers;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.Signals;
using Zenject;

namespace Game.Entities.Interactable.Installers
{
    public class InteractableInstaller : MonoInstaller<InteractableInstaller>
    {
        /// <summary>
        /// Serialised by Unity as a public field and bound by id so consumers can request it by
        /// name; defaults to 2.
        /// </summary>
        public float BonusAcceleration = 2f;
        
        /// <summary>
        /// Read during InstallBindings, so a subclass must change it before calling the base
        /// method.
        /// </summary>
        protected bool PauseAnimationsWhenGamePaused = true;
        
        public override void InstallBindings()
        {
            Container.BindInstance(ResolveStates());
            
            BindController();
            BindOutlineHandler();

            // NonLazy makes Zenject build these at install time, and AviabilityHandler subscribes
            // to signals in its constructor, so it only listens once built; binding its interfaces
            // also registers it for Zenject's Initialize and Dispose calls.
            Container.BindInterfacesAndSelfTo<AviabilityHandler>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<SpellHandler>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<LightHandler>().AsSingle().NonLazy();
            Container.BindInstance(BonusAcceleration).WithId("BonusAcceleration");
            Container.BindInterfacesAndSelfTo<InteractableBonusHandler>().AsSingle().NonLazy();

            BindInputHandler();

            Container.DeclareSignal<AviabilityChangedSignal>();
            Container.DeclareSignal<LightChangeSignal>();
            Container.DeclareSignal<PathAviabilityChangedSignal>();
            Container.DeclareSignal<ResourcesAviabilityChangedSignal>();
            Container.DeclareSignal<InteractionFinishedSignal>();
            Container.DeclareSignal<StateChangedSignal>();

            // The renderer array is bound only for injection into MaterialAnimator.
            Container.BindInstance(ResolveRenderers()).WhenInjectedInto<MaterialAnimator>();
            Container.BindInterfacesAndSelfTo<MaterialAnimator>().AsSingle();

            Container.BindInterfacesAndSelfTo<HighlighterHandler>().AsSingle();

            if (PauseAnimationsWhenGamePaused)
            {
                Container.BindInstance(transform).WhenInjectedInto<SpineAnimationPauseController>();
                Container.BindInterfacesAndSelfTo<SpineAnimationPauseController>().AsSingle().NonLazy();
            }
            
        }

        protected virtual void BindController()
        {
            // The controller is an existing component on this game object, not a new instance.
            Container.BindInterfacesAndSelfTo<StateController>().FromMethod(x => 
                gameObject.GetComponent<StateController>()).AsSingle();
        }
        
        protected UnityEngine.Renderer[] ResolveRenderers()
        {
            // Includes inactive children and leaves particle system renderers out.
            return GetComponentsInChildren<UnityEngine.Renderer>(true)
                    .Where(x => !(x is UnityEngine.ParticleSystemRenderer)).ToArray();
        }
        
        protected IState[] ResolveStates()
        {
            return gameObject.GetComponentsInChildren<IState>(true);
        }

        protected virtual void BindOutlineHandler()
        {
            Container.BindInterfacesAndSelfTo<OutlineHandler>().AsSingle().NonLazy();
        }

        protected virtual void BindInputHandler()
        {
            // Adds a fresh InputHandler component to the game object when the bindings are
            // installed.
            Container.BindInterfacesAndSelfTo<InputHandler>().FromNewComponentOn(gameObject).AsSingle().NonLazy();
        }
    }
}
