/*
 * Registers the game's window layer with Zenject. It declares sixteen signal types and binds
 * WindowManager as one shared instance. Each window is bound from its own subcontainer, built by
 * that window's installer. The window's prefab comes from a serialized field on this asset and
 * reaches only the matching installer through a conditional instance binding, with an id where one
 * installer receives several prefabs. Every window binding is NonLazy, so the windows are resolved
 * when the container starts. The injected build type decides whether the wallpaper windows and
 * their signal are registered at all.
 */
using Game.UI.Windows.AchievementDisplay;
using Game.UI.Windows.BuyBonusWindow;
using Game.UI.Windows.BuyBoosterWindow;
using Game.UI.Windows.BuyLifeWindow;
using Game.UI.Windows.ChestLevelWindow;
using Game.UI.Windows.ChestStarWindow;
using Game.UI.Windows.ComingSoonWindow;
using Game.UI.Windows.FailPromoWindow;
using Game.UI.Windows.LoadingPackWindow;
using Game.UI.Windows.MenuTutorialWindow;
using Game.UI.Windows.NetworkErrorWindow;
using Game.UI.Windows.PurchaseErrorWindow;
using Game.UI.Windows.UnlockBoosterWindow;
using Game.UI.Windows.UpdateWindow;
using Game.UI.Windows.BriefingWindow;
using Game.UI.Windows.DialogueWindow;
using Game.UI.Windows.DifficultySwitchWindow;
using Game.UI.Windows.ExitWindow;
using Game.UI.Windows.FailWindow;
using Game.UI.Windows.GenericErrorWindow;
using Game.UI.Windows.GenericPopupWindow;
using Game.UI.Windows.LeaderBoardWindow;
using Game.UI.Windows.LoadingLevelWindow;
using Game.UI.Windows.LoadingLevelWindow.Signals;
using Game.UI.Windows.PauseWindow;
using Game.UI.Windows.PreGameplayWindow;
using Game.UI.Windows.ProfileWindow;
using Game.UI.Windows.Promo;
using Game.UI.Windows.RateWindow;
using Game.UI.Windows.RestartWindow;
using Game.UI.Windows.SettingsWindow;
using Game.UI.Windows.TutorialWindow;
using Game.UI.Windows.Wallpapers;
using Game.UI.Windows.WinWindow;
using Game.Managers.GoalManager.Signals;
using Game.Managers.LevelSettingsManager.Signals;
using Game.UI.BoosterSlot;
using Game.UI.Buttons.Signals;
using Game.UI.CoinDisplay;
using Game.UI.Hint.Signals;
using Game.UI.Windows.PremiumMarketWindow;
using Game.Managers.VersionManager;
using Game.UI.MainMenu;
using Game.UI.Windows.TutorialWindow.Signals;
using Game.Managers.GameManager;
using Game.Managers.TimeManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows
{
    /// <summary>
    /// The attribute makes this installer creatable as an asset from the editor's Create menu under
    /// "Installers/WindowManagerInstaller". The prefab fields below are filled in on that asset in
    /// the inspector, not in code.
    /// </summary>
    [CreateAssetMenu(fileName = "WindowManagerInstaller", menuName = "Installers/WindowManagerInstaller")]
    public class WindowManagerInstaller : ScriptableObjectInstaller<WindowManagerInstaller>
	{
		/// <summary>
		/// Prefab references for the windows. Each one goes to a single window installer, except
		/// BoosterSlotPrefab, which goes to two. The two wallpaper prefabs are bound only outside
		/// MobileGlobal builds. Some installers receive two or three of these fields.
		/// </summary>
		public GameObject AchievementPrefab;
		public GameObject AchievWindowPrefab;
		public GameObject BoosterSlotPrefab;
		public GameObject BriefingWindowPrefab;
		public GameObject CabinetConfirmWindowPrefab;
		public GameObject ChangeProfilePrebab;
		public GameObject CreateProfilePrefab;
		public GameObject DialogueWindowPrefab;
		public GameObject DifficultySwitchWindow;
		public GameObject ExitSimpleWindowPrefab;
		public GameObject ExitWindowPrefab;
		public GameObject FailWindowPrefab;
		public GameObject GenericErrorWindowPrefab;
		public GameObject GenericPopupWindowPrefab;
		public bool IsEnablePackTabInPremiumMarket;
		public GameObject LeaderBoardPrefab;
		public GameObject LoadingLevelWindowPrefab;
		public GameObject PauseWindowPrefab;
		public GameObject PreGameplayWindowPrefab;
		public GameObject ProfilePrefab;
		public GameObject RestartWindowPrefab;
		public GameObject SettingsWindowPrefab;
		public GameObject TutorialStrokePrefab;
		public GameObject TutorialTimebarPrefab;
		public GameObject TutorialWindowPrefab;
		public GameObject WallpaperConfirmWindowPrefab;
		public GameObject WallpaperWindowPrefab;
		public GameObject WinWindowPrefab;
		public GameObject ErrorWindowPrefab;
		public GameObject PromoGamesWindowPrefab;
		public GameObject RateWindow;
		public GameObject PremiumMarketWindowPrefab;
		public GameObject BuyBonusWindowPrefab;
		public GameObject BuyBoosterWindowPrefab;
		public GameObject BuyLifeWindowPrefab;
		public GameObject NotLifeWindowPrefab;
		public GameObject ChestLevelWindowPrefab;
		public GameObject ChestStarWindowPrefab;
		public GameObject ComingSoonWindowPrefab;
		public GameObject FailPromoWindowPrefab;
		public GameObject LoadingPackWindowPrefab;
		public GameObject MenuTutorialWindowPrefab;
		public GameObject NetworkErrorWindowPrefab;
		public GameObject PurchaseErrorWindowPrefab;
		public GameObject UnlockBoosterWindowPrefab;
		public GameObject UpdateWindowPrefab;
		
		[Inject] private GameManager.GameSettings gameSettings;
		/// <summary>
		/// Zenject injects this field into the installer before it calls InstallBindings, so it
		/// must be resolvable from bindings that exist by then. Its BuildType is read once, below,
		/// to choose whether the wallpaper windows exist.
		/// </summary>
		[Inject] private VersionManagerInstaller.GameVersion _version;
		
		/// <summary>
		/// Mostly registration. Bindings are collected first, and the NonLazy windows are resolved
		/// only after installation finishes. That is why a prefab can be bound after the window
		/// that uses it, as AchievementPrefab and ProfilePrefab are. The two static Install calls
		/// at the end are the exception, because they create and inject their installers on the
		/// spot.
		/// </summary>
		public override void InstallBindings()
		{
			// The signals are declared in this container, the level that also holds WindowManager
			// and every window subcontainer. Code resolved from here can therefore fire and
			// subscribe to them. Removing a declaration breaks any code that fires or subscribes
			// to that signal.
			Container.DeclareSignal<GoalCreatedSignal>();
			Container.DeclareSignal<GoalBehindMapSignal>();
			Container.DeclareSignal<AllGoalsCompletedSignal>();
			Container.DeclareSignal<AllGoalsSkipSignal>();
			Container.DeclareSignal<LevelSettingsInitializedSignal>();
			Container.DeclareSignal<LevelSettingsUpdatedSignal>();
			Container.DeclareSignal<EnablePlayButtonSignal>();
			Container.DeclareSignal<LoadingLevelStartedSignal>();
			Container.DeclareSignal<BonusDisplayRegisterSignal>();
			Container.DeclareSignal<CoinDisplayRegisterSignal>();
			Container.DeclareSignal<TimeBarRegisterSignal>();
			Container.DeclareSignal<TaskManagerRegisterSignal>();
			Container.DeclareSignal<UpdateProfileBackSignal>();
			Container.DeclareSignal<HideAllHintSignal>();
			Container.DeclareSignal<FullGameUnlockSignal>();
			Container.DeclareSignal<IncreaseLevelTimeSignal>();
			
			// One WindowManager serves every request for WindowManager itself and for each
			// interface it implements. All callers share the same instance and its state.
			Container
				.BindInterfacesAndSelfTo<WindowManager>()
				.AsSingle();

			// This GameObject is handed only to LoadingLevelWindowInstaller. The container holds
			// dozens of GameObject bindings, and the WhenInjectedInto condition keeps each
			// installer from matching its neighbours' prefabs. Without the condition, a plain
			// GameObject injection point would be ambiguous.
			Container
				.BindInstance(LoadingLevelWindowPrefab)
				.WhenInjectedInto<LoadingLevelWindowInstaller>();

			// Zenject builds a child container, runs LoadingLevelWindowInstaller in it, and
			// resolves the window from there. The installer can still reach the prefab bound
			// above, because a child container reads its parent's bindings. AsSingle keeps one
			// window, under its own type and its interfaces. The type is written in qualified form
			// because the imported namespace has the same name and would win a simple-name lookup.
			Container
				.BindInterfacesAndSelfTo<LoadingLevelWindow.LoadingLevelWindow>()
				.FromSubContainerResolve()
				.ByInstaller<LoadingLevelWindowInstaller>()
				.AsSingle()
				.NonLazy();

			// Three GameObjects go to the same installer, so the ids tell them apart. The
			// installer must ask for "TutorialWindow", "TutorialStroke" and "TutorialTimebar" by
			// those exact strings. An injection point without a matching id finds none of them.
			Container
				.BindInstance(TutorialWindowPrefab)
				.WithId("TutorialWindow")
				.WhenInjectedInto<TutorialWindowInstaller>();

			Container
				.BindInstance(TutorialStrokePrefab)
				.WithId("TutorialStroke")
				.WhenInjectedInto<TutorialWindowInstaller>();
			
			Container
				.BindInstance(TutorialTimebarPrefab)
				.WithId("TutorialTimebar")
				.WhenInjectedInto<TutorialWindowInstaller>();

			Container
				.BindInterfacesAndSelfTo<TutorialWindow.TutorialWindow>()
				.FromSubContainerResolve()
				.ByInstaller<TutorialWindowInstaller>()
				.AsSingle()
				.NonLazy();
			
			// The premium market installer must request its prefab with the id "WindowPrefab". An
			// untagged GameObject request there would not match this binding.
			Container
				.BindInstance(PremiumMarketWindowPrefab)
				.WithId("WindowPrefab")
				.WhenInjectedInto<PremiumMarketWindowInstaller>();

			Container
				.BindInterfacesAndSelfTo<PremiumMarketWindow.PremiumMarketWindow>()
				.FromSubContainerResolve()
				.ByInstaller<PremiumMarketWindowInstaller>()
				.AsSingle()
				.NonLazy();
			
			Container
				.BindInstance(PauseWindowPrefab)
				.WhenInjectedInto<PauseWindowInstaller>();

			Container
				.BindInterfacesAndSelfTo<PauseWindow.PauseWindow>()
				.FromSubContainerResolve()
				.ByInstaller<PauseWindowInstaller>()
				.AsSingle()
				.NonLazy();
			
			// The two wallpaper windows, their prefabs and ChangeCurrentWallpaperSignal are
			// registered only when the build type is not MobileGlobal. In a MobileGlobal build
			// nothing here binds them. Code that resolves these windows or uses that signal in
			// such a build therefore finds no binding.
			if(_version.BuildType != VersionManagerInstaller.GameBuildType.MobileGlobal) {
				Container
					.BindInstance(WallpaperWindowPrefab)
					.WhenInjectedInto<WallpaperBonusWindowInstaller>();

				Container
					.BindInterfacesAndSelfTo<WallpaperBonusWindow>()
					.FromSubContainerResolve()
					.ByInstaller<WallpaperBonusWindowInstaller>()
					.AsSingle()
					.NonLazy();
			
				Container
					.BindInstance(WallpaperConfirmWindowPrefab)
					.WhenInjectedInto<WallpaperConfirmWindowInstaller>();

				Container
					.BindInterfacesAndSelfTo<WallpaperConfirmWindow>()
					.FromSubContainerResolve()
					.ByInstaller<WallpaperConfirmWindowInstaller>()
					.AsSingle()
					.NonLazy();
				
				// The signal is declared inside the branch, next to the windows that use it, so it
				// exists only in the same builds as they do.
				Container.DeclareSignal<ChangeCurrentWallpaperSignal>();
			}
			
			Container
				.BindInstance(ErrorWindowPrefab)
				.WhenInjectedInto<ErrorWindowInstaller>();

			Container
				.BindInterfacesAndSelfTo<ErrorWindow>()
				.FromSubContainerResolve()
				.ByInstaller<ErrorWindowInstaller>()
				.AsSingle()
				.NonLazy();

			Container
				.BindInstance(DialogueWindowPrefab)
				.WhenInjectedInto<DialogueWindowInstaller>();

			Container
				.BindInterfacesAndSelfTo<DialogueWindow.DialogueWindow>()
				.FromSubContainerResolve()
				.ByInstaller<DialogueWindowInstaller>()
				.AsSingle()
				.NonLazy();

			// The win window prefab is tagged "WinWindow", and WinWindowInstaller has to request
			// it by that id.
			Container
			.BindInstance(WinWindowPrefab)
			.WithId("WinWindow")
			.WhenInjectedInto<WinWindowInstaller>();

			Container
				.BindInterfacesAndSelfTo<WinWindow.WinWindow>()
				.FromSubContainerResolve()
				.ByInstaller<WinWindowInstaller>()
				.AsSingle()
				.NonLazy();

            Container
				.BindInstance(PreGameplayWindowPrefab)
				.WhenInjectedInto<PreGameplayWindowInstaller>();

			Container
				.BindInterfacesAndSelfTo<PreGameplayWindow.PreGameplayWindow>()
				.FromSubContainerResolve()
				.ByInstaller<PreGameplayWindowInstaller>()
				.AsSingle()
				.NonLazy();

			Container
				.BindInstance(RateWindow)
				.WhenInjectedInto<RateWindowInstaller>();

			Container
				.BindInterfacesAndSelfTo<RateWindow.RateWindow>()
				.FromSubContainerResolve()
				.ByInstaller<RateWindowInstaller>()
				.AsSingle()
				.NonLazy();

			Container
				.BindInstance(ExitWindowPrefab)
				.WhenInjectedInto<ExitWindowInstaller>();

			Container
				.BindInterfacesAndSelfTo<ExitWindow.ExitWindow>()
				.FromSubContainerResolve()
				.ByInstaller<ExitWindowInstaller>()
				.AsSingle()
				.NonLazy();
			
			Container
				.BindInstance(CabinetConfirmWindowPrefab)
				.WhenInjectedInto<CabinetConfirmWindowInstaller>();

			Container
				.BindInterfacesAndSelfTo<CabinetConfirmWindow>()
				.FromSubContainerResolve()
				.ByInstaller<CabinetConfirmWindowInstaller>()
				.AsSingle()
				.NonLazy();

			Container
				.BindInstance(ExitSimpleWindowPrefab)
				.WhenInjectedInto<ExitSimpleWindowInstaller>();

			Container
				.BindInterfacesAndSelfTo<ExitSimpleWindow>()
				.FromSubContainerResolve()
				.ByInstaller<ExitSimpleWindowInstaller>()
				.AsSingle()
				.NonLazy();

			Container
				.BindInstance(BriefingWindowPrefab)
				.WhenInjectedInto<BriefingWindowInstaller>();

			Container
				.BindInterfacesAndSelfTo<BriefingWindow.BriefingWindow>()
				.FromSubContainerResolve()
				.ByInstaller<BriefingWindowInstaller>()
				.AsSingle()
				.NonLazy();

			// The achievements installer gets two GameObjects: the window prefab, untagged here,
			// and the per-achievement prefab tagged "AchievementPrefab" further down. It tells
			// them apart by the presence or absence of that id.
			Container
				.BindInstance(AchievWindowPrefab)
				.WhenInjectedInto<UiAchievementsWindowInstaller>();

			Container
				.BindInterfacesAndSelfTo<UiAchievementsWindow>()
				.FromSubContainerResolve()
				.ByInstaller<UiAchievementsWindowInstaller>()
				.AsSingle()
				.NonLazy();

			// This binding sits after the window that needs it. That is harmless, because the
			// window is resolved only once all bindings are in place.
			Container
				.BindInstance(AchievementPrefab)
				.WithId("AchievementPrefab")
				.WhenInjectedInto<UiAchievementsWindowInstaller>();

			Container
				.BindInstance(FailWindowPrefab)
				.WhenInjectedInto<FailWindowInstaller>();

			Container
				.BindInterfacesAndSelfTo<FailWindow.FailWindow>()
				.FromSubContainerResolve()
				.ByInstaller<FailWindowInstaller>()
				.AsSingle()
				.NonLazy();

			Container
				.BindInstance(RestartWindowPrefab)
				.WhenInjectedInto<RestartWindowInstaller>();

			Container
				.BindInterfacesAndSelfTo<RestartWindow.RestartWindow>()
				.FromSubContainerResolve()
				.ByInstaller<RestartWindowInstaller>()
				.AsSingle()
				.NonLazy();
			
			Container
				.BindInstance(GenericErrorWindowPrefab)
				.WhenInjectedInto<GenericErrorWindowInstaller>();

			Container
				.BindInterfacesAndSelfTo<GenericErrorWindow.GenericErrorWindow>()
				.FromSubContainerResolve()
				.ByInstaller<GenericErrorWindowInstaller>()
				.AsSingle()
				.NonLazy();

			Container
				.BindInstance(GenericPopupWindowPrefab)
				.WhenInjectedInto<GenericPopupWindowInstaller>();

			Container
				.BindInterfacesAndSelfTo<GenericPopupWindow.GenericPopupWindow>()
				.FromSubContainerResolve()
				.ByInstaller<GenericPopupWindowInstaller>()
				.AsSingle()
				.NonLazy();

			Container
				.BindInstance(DifficultySwitchWindow)
				.WhenInjectedInto<DifficultySwitchWindowInstaller>();

			Container
				.BindInterfacesAndSelfTo<DifficultySwitchWindow.DifficultySwitchWindow>()
				.FromSubContainerResolve()
				.ByInstaller<DifficultySwitchWindowInstaller>()
				.AsSingle()
				.NonLazy();

			Container
				.BindInstance(SettingsWindowPrefab)
				.WhenInjectedInto<SettingsWindowInstaller>();

			Container
				.BindInterfacesAndSelfTo<SettingsWindow.SettingsWindow>()
				.FromSubContainerResolve()
				.ByInstaller<SettingsWindowInstaller>()
				.AsSingle()
				.NonLazy();

			// The profile installer likewise takes two GameObjects: ChangeProfilePrebab, untagged
			// here, and ProfilePrefab, which must be requested with the id "ProfilePrefab".
			Container
				.BindInstance(ChangeProfilePrebab)
				.WhenInjectedInto<ProfileWindowInstaller>();

			Container
				.BindInterfacesAndSelfTo<ProfileWindow.ProfileWindow>()
				.FromSubContainerResolve()
				.ByInstaller<ProfileWindowInstaller>()
				.AsSingle()
				.NonLazy();

			// This binding is also registered after its window. It works for the same reason as
			// AchievementPrefab.
			Container
				.BindInstance(ProfilePrefab)
				.WithId("ProfilePrefab")
				.WhenInjectedInto<ProfileWindowInstaller>();

			Container
				.BindInstance(PromoGamesWindowPrefab)
				.WhenInjectedInto<PromoGamesWindowInstaller>();

			Container
				.BindInterfacesAndSelfTo<PromoGamesWindow>()
				.FromSubContainerResolve()
				.ByInstaller<PromoGamesWindowInstaller>()
				.AsSingle()
				.NonLazy();
			
			Container
				.BindInstance(CreateProfilePrefab)
				.WhenInjectedInto<CreateProfileWindowInstaller>();

			Container
				.BindInterfacesAndSelfTo<CreateProfileWindow>()
				.FromSubContainerResolve()
				.ByInstaller<CreateProfileWindowInstaller>()
				.AsSingle()
				.NonLazy();

            Container
				.BindInstance(LeaderBoardPrefab)
				.WhenInjectedInto<LeaderBoardInstaller>();

			Container
				.BindInterfacesAndSelfTo<LeaderBoardWindow.LeaderBoardWindow>()
				.FromSubContainerResolve()
				.ByInstaller<LeaderBoardInstaller>()
				.AsSingle()
				.NonLazy();

			// The windows whose installers take one untagged prefab; BuyLifeWindow before its subclass NotLifeWindow, since GetWindow returns the first match.
			Container.BindInstance(BuyBonusWindowPrefab).WhenInjectedInto<BuyBonusWindowInstaller>();
			Container.BindInterfacesAndSelfTo<BuyBonusWindow.BuyBonusWindow>().FromSubContainerResolve().ByInstaller<BuyBonusWindowInstaller>().AsSingle().NonLazy();
			Container.BindInstance(BuyBoosterWindowPrefab).WhenInjectedInto<BuyBoosterWindowInstaller>();
			Container.BindInterfacesAndSelfTo<BuyBoosterWindow.BuyBoosterWindow>().FromSubContainerResolve().ByInstaller<BuyBoosterWindowInstaller>().AsSingle().NonLazy();
			Container.BindInstance(BuyLifeWindowPrefab).WhenInjectedInto<BuyLifeWindowInstaller>();
			Container.BindInterfacesAndSelfTo<BuyLifeWindow.BuyLifeWindow>().FromSubContainerResolve().ByInstaller<BuyLifeWindowInstaller>().AsSingle().NonLazy();
			// NotLifeWindow has its own prefab and its own installer, even though its type is
			// reached through the BuyLifeWindow namespace.
			Container.BindInstance(NotLifeWindowPrefab).WhenInjectedInto<NotLifeWindowInstaller>();
			Container.BindInterfacesAndSelfTo<BuyLifeWindow.NotLifeWindow>().FromSubContainerResolve().ByInstaller<NotLifeWindowInstaller>().AsSingle().NonLazy();
			Container.BindInstance(ChestLevelWindowPrefab).WhenInjectedInto<ChestLevelWindowInstaller>();
			Container.BindInterfacesAndSelfTo<ChestLevelWindow.ChestLevelWindow>().FromSubContainerResolve().ByInstaller<ChestLevelWindowInstaller>().AsSingle().NonLazy();
			Container.BindInstance(ChestStarWindowPrefab).WhenInjectedInto<ChestStarWindowInstaller>();
			Container.BindInterfacesAndSelfTo<ChestStarWindow.ChestStarWindow>().FromSubContainerResolve().ByInstaller<ChestStarWindowInstaller>().AsSingle().NonLazy();
			Container.BindInstance(ComingSoonWindowPrefab).WhenInjectedInto<ComingSoonWindowInstaller>();
			Container.BindInterfacesAndSelfTo<ComingSoonWindow.ComingSoonWindow>().FromSubContainerResolve().ByInstaller<ComingSoonWindowInstaller>().AsSingle().NonLazy();
			Container.BindInstance(FailPromoWindowPrefab).WhenInjectedInto<FailPromoWindowInstaller>();
			Container.BindInterfacesAndSelfTo<FailPromoWindow.FailPromoWindow>().FromSubContainerResolve().ByInstaller<FailPromoWindowInstaller>().AsSingle().NonLazy();
			Container.BindInstance(LoadingPackWindowPrefab).WhenInjectedInto<LoadingPackWindowInstaller>();
			Container.BindInterfacesAndSelfTo<LoadingPackWindow.LoadingPackWindow>().FromSubContainerResolve().ByInstaller<LoadingPackWindowInstaller>().AsSingle().NonLazy();
			Container.BindInstance(MenuTutorialWindowPrefab).WhenInjectedInto<MenuTutorialWindowInstaller>();
			Container.BindInterfacesAndSelfTo<MenuTutorialWindow.MenuTutorialWindow>().FromSubContainerResolve().ByInstaller<MenuTutorialWindowInstaller>().AsSingle().NonLazy();
			Container.BindInstance(NetworkErrorWindowPrefab).WhenInjectedInto<NetworkErrorWindowInstaller>();
			Container.BindInterfacesAndSelfTo<NetworkErrorWindow.NetworkErrorWindow>().FromSubContainerResolve().ByInstaller<NetworkErrorWindowInstaller>().AsSingle().NonLazy();
			Container.BindInstance(PurchaseErrorWindowPrefab).WhenInjectedInto<PurchaseErrorWindowInstaller>();
			Container.BindInterfacesAndSelfTo<PurchaseErrorWindow.PurchaseErrorWindow>().FromSubContainerResolve().ByInstaller<PurchaseErrorWindowInstaller>().AsSingle().NonLazy();
			Container.BindInstance(UnlockBoosterWindowPrefab).WhenInjectedInto<UnlockBoosterWindowInstaller>();
			Container.BindInterfacesAndSelfTo<UnlockBoosterWindow.UnlockBoosterWindow>().FromSubContainerResolve().ByInstaller<UnlockBoosterWindowInstaller>().AsSingle().NonLazy();
			Container.BindInstance(UpdateWindowPrefab).WhenInjectedInto<UpdateWindowInstaller>();
			Container.BindInterfacesAndSelfTo<UpdateWindow.UpdateWindow>().FromSubContainerResolve().ByInstaller<UpdateWindowInstaller>().AsSingle().NonLazy();
			// The condition names two installer types, so the single booster slot prefab reaches
			// both of them and no other consumer.
			Container.BindInstance(BoosterSlotPrefab).WhenInjectedInto(typeof(UIBoosterInstaller), typeof(UIBoosterFailInstaller));
			// Unlike the windows, this installer runs directly against this container instead of a
			// subcontainer, so its bindings land beside WindowManager. The prefab binding above
			// must come first, because Install creates and injects the installer immediately.
			UIBoosterInstaller.Install(Container);
			// This installer runs into the same container after UIBoosterInstaller. If it bound a
			// type that UIBoosterInstaller also binds, it would add a second binding instead of
			// replacing the first, and a single resolve of that type would become ambiguous.
			UIBoosterFailInstaller.Install(Container);
		}
	}
}
