/*
 * Supplies the light layer mask and night texture to LightSystem only, declares its update signal,
 * and binds it as a shared instance under its interfaces so the container calls LateTick and
 * Dispose.
 */
using UnityEngine;
using Zenject;

namespace Game.Systems.LightSystem
{
	[CreateAssetMenu(fileName = "LightSystem", menuName = "Installers/LightSystem")]
	public class LightSystemInstaller : ScriptableObjectInstaller<LightSystemInstaller>
	{
		public LayerMask LayerName;
		public Texture2D FillTexture;
		

		public override void InstallBindings()
		{
			Container.DeclareSignal<LightSystemUpdated>();
			
			Container.BindInstance(LayerName).WhenInjectedInto<LightSystem>();
			Container.BindInstance(FillTexture).WhenInjectedInto<LightSystem>();
			Container.BindInterfacesAndSelfTo<LightSystem>().AsSingle();

			// NonLazy runs FindObjectsOfType when the container starts, so the array holds only
			// the active VisionComponent objects present at that moment.
			Container.Bind<VisionComponent[]>().FromMethod(x=>UnityEngine.Object.FindObjectsOfType<VisionComponent>()).AsSingle().NonLazy();
		}
	}
}
