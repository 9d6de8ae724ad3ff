/*
 * Declares the three social-platform signals so they can be fired and subscribed to through the
 * SignalBus. It binds no services.
 */
using Game.Managers.SocialPlatformManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.Managers.SocialPlatformManager
{
	[CreateAssetMenu(fileName = "SocialPlatformInstaller", menuName = "Installers/SocialPlatformInstaller")]
	public class SocialPlatformInstaller : ScriptableObjectInstaller<SocialPlatformInstaller>
	{
		public override void InstallBindings()
		{
			Container.DeclareSignal<AchievementProgressedSignal>();
			Container.DeclareSignal<AchievementUnlockedSignal>();
			Container.DeclareSignal<ScoreReportedSignal>();
		}
	}
}
