/*
 * Installer asset that declares the spell, bonus and spell-point signals and binds the spell
 * factory and SpellManager with their balance data. It also creates the spell effect handlers at
 * startup. Effect prefabs and tuning values come from the asset's serialized fields. They reach
 * consumers either by injection id or through WhenInjectedInto conditions.
 */
using Game.Managers.AudioManager.Handlers;
using Game.Managers.BonusManager.Signals;
using Game.Managers.SpellManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.Managers.SpellManager
{
	[CreateAssetMenu(fileName = "SpellManagerInstaller", menuName = "Installers/SpellManagerInstaller")]

	public class SpellManagerInstaller : ScriptableObjectInstaller<SpellManagerInstaller>
	{

		/// <summary>
		/// Defaults to 0.5 and is bound as a plain float for SpellManager only.
		/// </summary>
		public float PointPerSecond = 0.5f;

		public GameObject ApplyingSpellEffect;
		public GameObject AviabilitySpellEffect;
		public GameObject DecreaseSpellEffect;
		public GameObject IncreaseSpellEffect;

		public SpellBalanceSettings[] SpellBalanceSettings;

		public override void InstallBindings()
		{
			Container.DeclareSignal<SpellCreatedSignal>();
			Container.DeclareSignal<SpellReadySignal>();
			Container.DeclareSignal<SpellStartedSignal>();
			Container.DeclareSignal<SpellStopedSignal>();

			Container.DeclareSignal<UpdateBonusSignal>();

			Container.DeclareSignal<IncreaseSpellPointSignal>();
			Container.DeclareSignal<DecreaseSpellPointSignal>();

			// Each spell is created with its balance settings and level settings as runtime
			// arguments; its other constructor arguments are injected.
			Container.BindFactory<SpellBalanceSettings, SpellLevelSettings, Spell, Spell.Factory>()
				.AsSingle()
				.NonLazy();

			// The conditions stop the settings array and the float from satisfying injections in
			// other classes.
			Container.BindInstance(SpellBalanceSettings).WhenInjectedInto<SpellManager>();
			Container.BindInstance(PointPerSecond).WhenInjectedInto<SpellManager>();
			Container.BindInterfacesAndSelfTo<SpellManager>().AsSingle().NonLazy();

			Container.BindInterfacesAndSelfTo<SpellChangedHandler>().AsSingle().NonLazy();
			// These two effects are bound by id with no target restriction, so any class can
			// inject them by id. The increase and decrease effects below are limited to
			// SpellChangedHandler.
			Container.BindInstance(AviabilitySpellEffect).WithId("AviabilitySpellEffect");
			Container.BindInstance(ApplyingSpellEffect).WithId("ApplyingSpellEffect");
			Container.BindInstance(IncreaseSpellEffect).WithId("IncreaseSpellEffect")
				.WhenInjectedInto<SpellChangedHandler>();
			Container.BindInstance(DecreaseSpellEffect).WithId("DecreaseSpellEffect")
				.WhenInjectedInto<SpellChangedHandler>();

			// NonLazy creates each handler when the container starts, even though nothing requests
			// it.
			Container.BindInterfacesAndSelfTo<SpellAdditionalWorkerHandler>().AsSingle().NonLazy();
			Container.BindInterfacesAndSelfTo<SpellBonusResourcesHandler>().AsSingle().NonLazy();

			Container.BindInterfacesAndSelfTo<SpellAudioHandler>().AsSingle().NonLazy();

			Container.BindInterfacesAndSelfTo<SpellAviabilityHandler>().AsSingle().NonLazy();
		}
	}
}
