/*
 * Tints the Spine skeletons under this object for fog at install time and binds nothing into the
 * container. When IsFog is set, each child renderer with a SkeletonAnimation gets a copy of its
 * shared material. The copy has _Color set to TintColor and _EnableFogColor switched on, and is
 * registered as that skeleton's material override. SetRenderersAction later runs an action over
 * the collected renderers.
 */
using System;
using System.Linq;
using Game.Helpers;
using Spine.Unity;
using UnityEngine;
using Zenject;

namespace Game.Entities.Environment
{
    /// <summary>
    /// Класс который меняет 
    /// (у всех шейдеров во всех дочерних obj с компонентом Spine.Unity.SkeletonAnimation) bool _EnableFogColor на переданный параметр
    /// </summary>
    [DisallowMultipleComponent]
    public class FogSpineMaterial : MonoInstaller
    {
        //Скрыть за туманом
        public bool IsFog;

        public Color TintColor;

        private Renderer[] _renderers;

        public override void InstallBindings()
        {
            if (!IsFog)
            {
                return;
            }
            _renderers = ResolveRenderers();
            _renderers.ForEach(x =>
            {
                int idTintColor = Shader.PropertyToID("_Color");
                int idEnableFog = Shader.PropertyToID("_EnableFogColor");
                var skeleton = x.GetComponent<SkeletonAnimation>();
                Material newMat = new Material(x.sharedMaterial);
                // Only shaders that expose both properties get the override; the others keep their
                // shared material, and the copy is left unused.
                if (newMat.HasProperty(idTintColor) && newMat.HasProperty(idEnableFog))
                {
                    newMat.SetColor(idTintColor, TintColor);
                    newMat.SetInt(idEnableFog, IsFog ? 1 : 0);
                    skeleton.CustomMaterialOverride.Add(x.sharedMaterial, newMat);
                }
            });
        }

        /// <summary>
        /// Получаем все render
        /// </summary>
        /// <returns></returns>
        protected Renderer[] ResolveRenderers()
        {
            // Searches inactive children too, and drops particle renderers and any renderer
            // without a SkeletonAnimation on the same object.
            return GetComponentsInChildren<Renderer>(true).Where(x =>
                !(x is ParticleSystemRenderer))
                .Where(x => x.GetComponent<SkeletonAnimation>() != null).ToArray();
        }

        public void SetRenderersAction(Action<Renderer> action)
        {
            // When IsFog was off, InstallBindings left this null, so the action falls back to
            // every active child renderer with no filtering.
            if (_renderers == null)
            {
                _renderers = GetComponentsInChildren<Renderer>();
            }
                     
            _renderers.ForEach(action);
        }
    }
}
