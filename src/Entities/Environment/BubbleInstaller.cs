/*
 * Gives Bubble, and only Bubble, the first Animator found on this object or its children, then
 * binds the Bubble component on this same object, with its interfaces, as a single instance.
 */
using System;
using UnityEngine;
using Zenject;

namespace Game.Entities.Environment
{
    [DisallowMultipleComponent]
    public class BubbleInstaller : MonoInstaller<BubbleInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInstance(ResolveAnimation()).WhenInjectedInto<Bubble>();
            Container.BindInterfacesAndSelfTo<Bubble>().FromMethod(x => gameObject.GetComponent<Bubble>()).AsSingle();
        }

        /// <summary>
        /// Получаем аниматор
        /// </summary>
        /// <returns></returns>
        public Animator ResolveAnimation()
        {
            return GetComponentInChildren<Animator>();
        }
    }
}
