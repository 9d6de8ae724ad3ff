/*
 * Binds the first SpriteRenderer on this object or its children for injection into Plant only. It
 * also binds the Plant component on this GameObject as a single instance with its interfaces.
 */
using UnityEngine;
using Zenject;

namespace Game.Entities.Environment
{
    [DisallowMultipleComponent]
    public class PlantInstaller : MonoInstaller<PlantInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInstance(ResolveRenderer()).WhenInjectedInto<Plant>();
            Container.BindInterfacesAndSelfTo<Plant>().FromMethod(x => gameObject.GetComponent<Plant>()).AsSingle();
        }

        public SpriteRenderer ResolveRenderer()
        {
            return GetComponentInChildren<SpriteRenderer>();
        }
    }
}
