/*
 * Installer asset binding AlignManager as one instance under its interfaces, so Zenject calls its
 * LateTick each frame.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.AlignManager
{
	[CreateAssetMenu(fileName = "AlignManagerInstaller", menuName = "Installers/AlignManagerInstaller")]
	public class AlignManagerInstaller : ScriptableObjectInstaller<AlignManagerInstaller>
	{
		public override void InstallBindings()
		{
			Container.BindInterfacesAndSelfTo<AlignManager>().AsSingle();
		}
	}
}
