/*
 * Binds the four icon renderers set in the Inspector under the ids that BuildingStateIcon injects,
 * each only when injected into that class. The BuildingStateIcon on this object or its children is
 * bound as a single instance, under its interfaces and its own type.
 */
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable.Components
{
    public class BuildingStateIconInstaller : MonoInstaller<BuildingStateIconInstaller>
    {
        public SpriteRenderer PossibleUpdate;
        public SpriteRenderer UnpossibleUpdate;
        public SpriteRenderer PossibleBuild;
        public SpriteRenderer UnpossibleBuild;

        public override void InstallBindings()
        {
            Container.BindInstance(PossibleUpdate).WithId("PossibleUpdate").WhenInjectedInto<BuildingStateIcon>();
            Container.BindInstance(UnpossibleUpdate).WithId("UnpossibleUpdate").WhenInjectedInto<BuildingStateIcon>();
            Container.BindInstance(PossibleBuild).WithId("PossibleBuild").WhenInjectedInto<BuildingStateIcon>();
            Container.BindInstance(UnpossibleBuild).WithId("UnpossibleBuild").WhenInjectedInto<BuildingStateIcon>();
            Container.BindInterfacesAndSelfTo<BuildingStateIcon>().FromMethod(x => gameObject.GetComponentInChildren<BuildingStateIcon>()).AsSingle();
        }
    }
}
