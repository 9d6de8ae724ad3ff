/*
 * Gathers TradeCounter's dependencies from this object's hierarchy and binds them for TradeCounter
 * alone. It then binds the TradeCounter found on this object or its children as a single instance.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.Entities.Interactable.Components
{
    public class TradeCounterInstaller : MonoInstaller<TradeCounterInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInstance(ResolveTextComponent()).WhenInjectedInto<TradeCounter>();
            // Text and Canvas are searched among inactive children too, but the sprite renderers
            // only among active ones, in hierarchy order.
            Container.BindInstance(ResolveSpriteRenderers()).WhenInjectedInto<TradeCounter>();
            Container.BindInstance(ResolveParentController()).WhenInjectedInto<TradeCounter>();
            Container.BindInstance(gameObject.GetComponentInChildren<Canvas>(true)).WhenInjectedInto<TradeCounter>();
            Container.BindInterfacesAndSelfTo<TradeCounter>().FromMethod(x => gameObject.GetComponentInChildren<TradeCounter>()).AsSingle();
        }

        private Text ResolveTextComponent()
        {
            return gameObject.GetComponentInChildren<Text>(true);
        }

        private TraderStateController ResolveParentController()
        {
            // GetComponentInParent checks this object first, then its ancestors.
            return gameObject.GetComponentInParent<TraderStateController>();
        }

        private SpriteRenderer[] ResolveSpriteRenderers()
        {
            return gameObject.GetComponentsInChildren<SpriteRenderer>();
        }
    }
}
