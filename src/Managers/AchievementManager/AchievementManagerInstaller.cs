/*
 * Installer asset that binds AchievementManager as one non-lazy instance under its interfaces and
 * own type, hands the Achievement array only to it, and declares AchievementsShowSignal.
 */
using Game.Managers.AchievementManager.BalanceSettings;
using Game.Managers.AchievementManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.Managers.AchievementManager
{
	[CreateAssetMenu(fileName = "AchievementManagerInstaller", menuName = "Installers/AchievementManagerInstaller")]
	public class AchievementManagerInstaller : ScriptableObjectInstaller<AchievementManagerInstaller>
	{
		public Achievement[] Achievements;

		public override void InstallBindings()
		{
			Container.BindInterfacesAndSelfTo<AchievementManager>().AsSingle().NonLazy();

			Container.BindInstance(Achievements).WhenInjectedInto<AchievementManager>();

			Container.DeclareSignal<AchievementsShowSignal>();
		}
	}
}
