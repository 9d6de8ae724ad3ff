/*
 * Binds the ForwardItemAnimator already on this GameObject as a single instance, under its own
 * type and its interfaces, so the container can inject it.
 */
using UnityEngine;
using Zenject;

namespace Game.Entities.CustomComponents
{
    public class ForwardItemAnimatorInstaller : MonoInstaller<ForwardItemAnimatorInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<ForwardItemAnimator>().FromMethod(x => gameObject.GetComponent<ForwardItemAnimator>()).AsSingle();
        }
    }
}
