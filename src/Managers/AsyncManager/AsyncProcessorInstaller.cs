/*
 * Binds AsyncManager as one instance, created as a new component on a new game object named
 * "AsyncManager" and exposed under its interfaces and type.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.AsyncManager
{
	[CreateAssetMenu(fileName = "AsyncProcessorInstaller", menuName = "Installers/AsyncProcessorInstaller")]
	public class AsyncProcessorInstaller : ScriptableObjectInstaller<AsyncProcessorInstaller>
	{
		public override void InstallBindings()
		{
			Container
				.BindInterfacesAndSelfTo<AsyncManager>()
				.FromNewComponentOnNewGameObject()
				.WithGameObjectName("AsyncManager")
				.AsSingle();
		}
	}
}
