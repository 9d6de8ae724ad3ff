/*
 * Serves as the shared base for the states of an interactable map object and answers the AI, hint,
 * progress bar, outline, bonus and booster systems through many interfaces. The caller drives
 * Init, Enter, Tick and Exit. Init caches the world position that most position getters add their
 * settings offsets to, and Enter clears the flag that lets ApplyHammerBonus suppress the finishing
 * FX in Exit. An interaction runs OnInteractionStarted, then OnInteractionProcessed any number of
 * times, then OnInteractionFinished or OnInteractionCancelled. This toggles _isInteractaion, which
 * gates bonus availability and interaction sounds. A StartPack booster stores extra stacks that
 * the resource getters, the hint and DropResources add on top of BalanceSettings.Give.
 */
using System;
using System.Linq;
using DG.Tweening;
using Game.Effects;
using Game.Effects.FXDropResources;
using Game.Effects.FXFloatingResources;
using Game.Effects.FXPlayer;
using Game.Effects.Handlers;
using Game.Entities.Interactable.Components;
using Game.Entities.Interactable.Handlers;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Settings;
using Game.Helpers;
using Game.Helpers.DevModeManager;
using Game.Interfaces;
using Game.Managers.AudioManager;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BonusManager.Signals;
using Game.Managers.BoosterManager.Interfaces;
using Game.Managers.CancelManager;
using Game.Managers.GameItemManager;
using Game.Managers.ResourceManager;
using Game.Managers.SceneManager;
using Game.Managers.SocialPlatformManager.Signals;
using Game.Managers.SpellManager;
using Game.Managers.TaskManager;
using Game.Systems.AISystem;
using Game.Systems.AISystem.Interfaces;
using Game.UI.Hint;
using Game.UI.Hint.Interfaces;
using Game.UI.TaskMarker.Interfaces;
using ModestTree;
using Spine.Unity;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable.States
{
	/// <summary>
	/// Many virtual members are hooks with fixed defaults here, such as lighting always allowed,
	/// paths always checked and all workers sent at once. Derived states override them.
	/// </summary>
	public class BaseState : MonoBehaviour, IState, IBalanceSettingsProvider, IPathSettingsProvider, IInteractableTarget, IResourceProvider, IPlayerNotifyController, IBounds, IHintProvider, IFXSettingsProvider, IProgressBarSettingsProvider, ITaskMarkerPositionProvider, IBonusEffectProvider, IHammerBonusProvider, IGoalAttentionSettingsProvider, IOutlineProvider, IBoosterProvider, ITaskStateProvider, IWinProvider, IGamepadTargetProvider
	{
		public Game.Entities.Settings.BalanceSettings GetBalanceSettings()
		{
			return this.BalanceSettings;
		}

		public virtual bool IsLightRestorable { get; protected set; }

		public virtual bool IsLight { get; protected set; }

		/// <summary>
		/// Left empty in the base state. Only states that restore light give these a body.
		/// </summary>
		public virtual void StartLightRestorable()
		{
		}

		public virtual void StopLightRestorable()
		{
		}

		/// <summary>
		/// Lighting is shown by the endless jolt animation, and IsLight only mirrors whether
		/// StartLighting or StopLighting was called last.
		/// </summary>
		public void StartLighting()
		{
			this.StartJolting();
			this.IsLight = true;
		}

		public void StopLighting()
		{
			this.StopJolting();
			this.IsLight = false;
		}

		public virtual void AppliedBooster(BoosterType boosterType, params object[] args)
		{
			// Only StartPack is handled. For any other booster the stored bonus stays as it was.
			if (boosterType == BoosterType.StartPack)
			{
				BalanceSettings balance = this.GetBalanceSettings();
				if (balance != null && balance.Give.Length != 0)
				{
					// Every arg must be a ResourceStack or the cast throws. Stacks whose type is
					// not in Give are dropped, and each kept stack takes the EffectType of its
					// Give match. For example, args wood 2 and stone 3 against Give wood 5 keep
					// only wood 2.
					this._additionalResourceStacks = args.Select((object x) => (ResourceStack)x).Where((ResourceStack x) => balance.Give.Any((ResourceStack y) => y.ResourceType == x.ResourceType)).Select(delegate(ResourceStack x)
					{
						x.EffectType = balance.Give.First((ResourceStack y) => y.ResourceType == x.ResourceType).EffectType;
						return x;
					}).ToArray<ResourceStack>();
					// This is reassigned on each StartPack, so a pack that matches no Give type
					// turns the bonus off.
					this._isAdditionalResources = (this._additionalResourceStacks.Length != 0);
				}
			}
		}

		public Bounds GetBounds()
		{
			if (this._renderer != null)
			{
				return this._renderer.bounds;
			}
			// Without a renderer, a unit cube centred on the cached position stands in.
			return new Bounds(this.GetPosition(), Vector3.one);
		}

		public float GetPauseEffect()
		{
			return this.FXSettings.PauseEffect;
		}

		public Vector3 GetFXPosition()
		{
			// Like the other position getters, this adds a local offset from settings to
			// GetPosition.
			return this.FXSettings.Position + this.GetPosition();
		}

		public Vector3 GetGoalAttentionPosition()
		{
			return this.GoalAttentionSettings.Position + this.GetPosition();
		}

		public ScaleSettings GetScaleSettings()
		{
			return this.GoalAttentionSettings.ScaleSettings;
		}

		public T GetScaleSettingsParam<T>()
		{
			// The same boxed float is returned whatever T is, so T must be float or object or the
			// unboxing cast throws.
			return (T)((object)0.8f);
		}

		public virtual bool IsAvailableBonus()
		{
			// The bonus is offered only when the object is idle, no bonus is being applied and
			// there is a non-empty cost. Null settings or a null Cost give false.
			return !this._isInteractaion && !this._isApplyingBonus && this.GetBalanceSettings() != null && this.GetBalanceSettings().Cost != null && this.GetBalanceSettings().Cost.Length != 0;
		}

		public virtual void ApplyHammerBonus(float multiplier)
		{
			if (this.FXSettings.OnBonusApplyed != null)
			{
				this._fxPlayer.Play(this.FXSettings.OnBonusApplyed, new VectorPositionProvider(this.GetFXPosition()), 2f);
				// Exit then skips the OnFinished effect. Enter clears this flag again.
				this._isIgnoreOnFinishedFX = true;
			}
		}

		public void SetApplyingBonus(bool flag)
		{
			this._isApplyingBonus = flag;
		}

		public Vector3 GetHammerBonusIconPosition()
		{
			return this.HammerBonusSettings.Position + this.GetPosition();
		}

		public virtual bool IsShowingHint()
		{
			// A hint appears only if there is a cost or a give to list and the handler reports
			// frozen availability.
			return this.GetBalanceSettings() != null && (this.GetBalanceSettings().Cost.Length != 0 || this.GetBalanceSettings().Give.Length != 0) && this._aviabilityHandler.IsFrozenAvailable() && !this._devModeManager.IsTutorsAndHintsDisabled();
		}

		public virtual void OnHintShown(UIHint hint)
		{
			if (this.GetBalanceSettings() != null)
			{
				if (this.GetBalanceSettings().Cost.Length != 0)
				{
					// When both Cost and Give are set, the later SetType leaves the hint as Give,
					// with the cost row added first.
					hint.SetType(UIHint.UIHintType.Require).SetPosition(this.GetHintPosition(EHintPositionType.Up)).AddRow(new UIRowDefinitionNegative
					{
						Header = "",
						Resources = this.GetBalanceSettings().Cost
					}).FitToScreen();
				}
				if (this.GetBalanceSettings().Give.Length != 0)
				{
					hint.SetType(UIHint.UIHintType.Give).SetPosition(this.GetHintPosition(EHintPositionType.Up));
					// Copies are taken so that adding bonus counts never changes the stacks held
					// by the settings.
					ResourceStack[] array = (from x in this.GetBalanceSettings().Give
						select x.Copy()).ToArray<ResourceStack>();
					if (this._isAdditionalResources)
					{
						array.ForEach(delegate(ResourceStack x)
						{
							// Adds the bonus count for the same resource type. For example, Give
							// wood 5 plus a start-pack wood 2 shows 7. Give types without a bonus
							// stack keep their count.
							x.ResourceCount += this._additionalResourceStacks.FirstOrDefault((ResourceStack y) => y.ResourceType == x.ResourceType)?.ResourceCount ?? 0;
						});
					}
					hint.AddRow(new UIRowDefinition
					{
						Header = "",
						Resources = array
					}).FitToScreen();
				}
			}
		}

		public Vector3 GetHintPosition(EHintPositionType type)
		{
			return this.HintSettings.GetPosition(type) + this.GetPosition();
		}

		public Vector3 GetRecArrowPosition(EHintPositionType type)
		{
			// This returns only the local offset, without the object position that GetHintPosition
			// adds.
			return this.HintSettings.GetPosition(type);
		}

		public Vector3 GetGamepadTargetPosition(EGamepadTargetPositionType type)
		{
			return this.GamepadTargetSetting.GetGamepadTargetPosition(type) + this.GetPosition();
		}

		public virtual void OnInteractionStarted()
		{
			// The flag is set first, so IsAvailableBonus already returns false when the hammer
			// bonus update is fired.
			this._isInteractaion = true;
			SignalBus signalBus = this._signalBus;
			if (signalBus != null)
			{
				signalBus.Fire<UpdateBonusSignal>(new UpdateBonusSignal
				{
					BonusType = BonusType.MultifunctionalHammer
				});
			}
			if (this.FXSettings.OnStarted != null)
			{
				// The effect is offset two units along negative z from the FX position and is
				// given BalanceSettings.InteractionTime.
				this._fxPlayer.Play(this.FXSettings.OnStarted, new VectorPositionProvider(Vector3.back * 2f + this.GetFXPosition()), this.BalanceSettings.InteractionTime);
			}
			this._audioManager.Play(this.AudioSettings.StartInteraction, AudioManager.EPlayMode.Single, -1f, false, AudioManager.EMixer.Sound, true);
		}

		public virtual void OnInteractionProcessed(string e)
		{
			this.Jump();
			if (this.FXSettings.OnProcessed != null)
			{
				this._fxPlayer.Play(this.FXSettings.OnProcessed, new VectorPositionProvider(Vector3.back * 2f + this.GetFXPosition()), -1f);
			}
		}

		public virtual bool IsLightAvailable()
		{
			return true;
		}

		public virtual void OnInteractionFinished(int multiplier = 1)
		{
			this._isInteractaion = false;
			// Achievements are keyed on the balance asset name. For example, "buildings.farm"
			// splits to "buildings" and counts toward buildings_30.
			if (this.BalanceSettings.name == "obstacles.fogtorch")
			{
				this._signalBus.Fire<AchievementProgressedSignal>(new AchievementProgressedSignal
				{
					Event = "use_torch"
				});
			}
			if (this.BalanceSettings.name.Split(new char[]
			{
				'.'
			})[0] == "buildings")
			{
				this._signalBus.Fire<AchievementProgressedSignal>(new AchievementProgressedSignal
				{
					Event = "buildings_30"
				});
			}
			// With null settings the lifted comparison is false, so no star spawns.
			if (this._spellManager.HasSpells() && this.GetBalanceSettings()?.BonusPoints > 0)
			{
				this._gameItemSpawner.SpawnItem(EGameItem.Star, this.GetPosition(), this.GetBalanceSettings().BonusPoints);
			}
			this._audioManager.Play(this.AudioSettings.Finish, AudioManager.EPlayMode.Single, -1f, false, AudioManager.EMixer.Sound, true);
		}

		public virtual bool IsInteractable()
		{
			// Both the public Interactable field and frozen availability must hold.
			return this.Interactable && this._aviabilityHandler.IsFrozenAvailable();
		}

		public bool IsLightRealAvailable()
		{
			return this._aviabilityHandler.IsLightAvailable();
		}

		public virtual bool IsAvailable()
		{
			return this._aviabilityHandler.IsAvailable();
		}

		public virtual bool IsAvailableForDeadlockManager()
		{
			// The deadlock variants return the normal answers unless a derived state overrides
			// them.
			return this.IsAvailable();
		}

		public virtual bool IsInteractableOrWorking()
		{
			return this.IsInteractable();
		}

		public virtual bool IsInteractableOrWorkingForDeadlockManager()
		{
			return this.IsInteractableOrWorking();
		}

		public virtual bool IsProvideCustomPipeline()
		{
			return false;
		}

		public virtual void ProvisionCustomPipeline(AIController aiController, Task task, IAIFacade aiFacade, float multiplier, bool isPrimaryMode)
		{
			// A derived state that returns true from IsProvideCustomPipeline must override this.
			throw new NotImplementedException("You must implement ProvisionCustomPipeline() in derived class.");
		}

		public virtual void OnInteractionCancelled()
		{
			this._isInteractaion = false;
		}

		public OutlineSettings GetOutlineSettings()
		{
			return this.OutlineSettings;
		}

		public Vector3 GetOutlinePosition()
		{
			// FlipOnX mirrors the offset when the object is flipped horizontally.
			return this.FlipOnX(this.OutlineSettings.Position) + this.GetPosition();
		}

		public virtual bool IsShowingOutline()
		{
			return this.IsInteractable() && this._aviabilityHandler.IsFrozenAvailable();
		}

		public virtual bool IsCheckPath()
		{
			return true;
		}

		public PathSettings GetPathSettings()
		{
			return this.PathSettings;
		}

		public HighlightSettings GetHighlightSettings()
		{
			return this.HighlightSettings;
		}

		public void NotifyStartTask()
		{
			this.Jump();
		}

		public void NotifyPathBlocked()
		{
			this.Jump();
		}

		public void NotifyCanProvideResources(bool softMode)
		{
			this._materialAnimator.PunchHighlight();
			this._materialAnimator.PunchHighlight();
			// Soft mode skips the rotation punch and keeps only the highlight.
			if (!softMode)
			{
				this.Rotate();
			}
		}

		public void StartFlashig()
		{
			this._materialAnimator.StartTargetFlashing();
		}

		public void StopFlashig()
		{
			this._materialAnimator.StopTargetFlashing();
		}

		public void NotifyFailedTask(ETaskFailedReason reason)
		{
			this.Jump();
		}

		public void NotifyHighlightGoal()
		{
			this._materialAnimator.PunchHighlight();
		}

		public Vector3 GetProgressBarPosition()
		{
			Vector3 position = this.GetPosition();
			return this.ProgressBarSettings.Position + position;
		}

		public Vector3 GetRoundProgressBarPosition()
		{
			return this.ProgressBarSettings.PositionRoundBar + this.GetPosition();
		}

		public virtual ResourceStack[] GetProvidedResourcesWithAdditional()
		{
			// The copy protects the settings stacks from the added bonus counts.
			ResourceStack[] array = (from x in this.GetProvidedResources()
				select x.Copy()).ToArray<ResourceStack>();
			if (this._isAdditionalResources)
			{
				array.ForEach(delegate(ResourceStack x)
				{
					x.ResourceCount += this._additionalResourceStacks.FirstOrDefault((ResourceStack y) => y.ResourceType == x.ResourceType)?.ResourceCount ?? 0;
				});
			}
			return array;
		}

		public virtual ResourceStack[] GetProvidedResources()
		{
			BalanceSettings balanceSettings = this.GetBalanceSettings();
			ResourceStack[] result;
			// This returns the settings' own Give array rather than a copy, or an empty array when
			// settings or Give are null.
			if ((result = ((balanceSettings != null) ? balanceSettings.Give : null)) == null)
			{
				result = new ResourceStack[0];
			}
			return result;
		}

		public virtual ResourceStack[] GetProvidedResourcesForDeadlockManager()
		{
			return this.GetProvidedResources();
		}

		public virtual DropResources GetDropResources()
		{
			BalanceSettings balanceSettings = this.GetBalanceSettings();
			// The array is null when there are no balance settings.
			ResourceStack[] array = (balanceSettings != null) ? (from x in balanceSettings.Give
				select x.Copy()).ToArray<ResourceStack>() : null;
			if (this._isAdditionalResources)
			{
				array.ForEach(delegate(ResourceStack x)
				{
					x.ResourceCount += this._additionalResourceStacks.FirstOrDefault((ResourceStack y) => y.ResourceType == x.ResourceType)?.ResourceCount ?? 0;
				});
			}
			return new DropResources
			{
				AdditionalResources = this._isAdditionalResources,
				ResourceStacks = array
			};
		}

		public Vector3 GetPosition()
		{
			// A zero vector means nothing is cached yet, so the live transform is used. An object
			// really placed at the origin therefore always tracks its transform.
			if (this._initializePosition == Vector3.zero)
			{
				return base.transform.position;
			}
			return this._initializePosition;
		}

		public virtual void Init()
		{
			this.ReinitPosition();
		}

		public virtual void Enter()
		{
			// Enter attaches to or detaches from the path on every call, based on
			// PathSettings.Attached.
			if (this.PathSettings.Attached)
			{
				this._pathController.AttachToPath();
			}
			else
			{
				this._pathController.DetachFromPath();
			}
			this._isIgnoreOnFinishedFX = false;
		}

		public virtual void Tick()
		{
		}

		public virtual void Exit()
		{
			// This is skipped after ApplyHammerBonus has played its own effect in this state.
			if (!this._isIgnoreOnFinishedFX && this.FXSettings.OnFinished != null)
			{
				this._fxPlayer.Play(this.FXSettings.OnFinished, new VectorPositionProvider(this.GetFXPosition()), 2f);
			}
		}

		public GameObject GetGameObject()
		{
			return base.gameObject;
		}

		public Vector3 GetTaskMarkerPosition()
		{
			return this.TaskMarkerSettings.Position + this.GetPosition();
		}

		public Vector3 GetCancelButtonPosition()
		{
			return this.TaskMarkerSettings.CancelButtonPosition + this.GetPosition();
		}

		public virtual bool IsAllWorkersAtOnce()
		{
			return true;
		}

		public virtual ECancelCommandType GetCancelType()
		{
			return ECancelCommandType.Task;
		}

		public virtual bool IsCheckPathToTarget()
		{
			return true;
		}

		public virtual ResourceStack[] GetGiveResources()
		{
			// Null settings make the lifted comparison false, which returns an empty array. Give
			// is returned only when Cost is present and empty. Any non-empty cost returns an empty
			// array.
			if (!(this.GetBalanceSettings()?.Cost.Length == 0))
			{
				return new ResourceStack[0];
			}
			return this.GetProvidedResources();
		}

		public virtual void ToEndState()
		{
		}

		public virtual bool IsInteractaion()
		{
			return this._isInteractaion;
		}

		public bool IsPathAvailable()
		{
			return this._aviabilityHandler.IsPathAvailable();
		}

		public bool IsGamepadTargetPathAvailable()
		{
			return this._aviabilityHandler.IsGamepadTargetPathAvailable();
		}

		public void ReinitPosition()
		{
			this._initializePosition = base.transform.position;
		}

		public virtual void Punch()
		{
			// Punch and Rotate run only when no tween is active on the transform, so punches do
			// not stack.
			if (!DOTween.IsTweening(base.transform, false))
			{
				DOTween.Complete(base.transform, false);
				base.transform.DOPunchScale(Vector3.one * 0.2f, 0.5f, 10, 1f);
				base.transform.DOPunchPosition(Vector3.up * 0.2f, 0.5f, 10, 1f, false);
			}
		}

		public virtual void Rotate()
		{
			if (!DOTween.IsTweening(base.transform, false))
			{
				DOTween.Complete(base.transform, false);
				base.transform.DOPunchRotation(Vector3.forward * 5f, 0.5f, 10, 1f);
			}
		}

		public virtual void Jump()
		{
			// The Spine path needs a skeleton with an animation name longer than one character. If
			// its current track is missing or looping, nothing happens and no tween is used.
			if (this._animator != null && this._animator.AnimationName != null && this._animator.AnimationName.Length > 1)
			{
				Spine.TrackEntry trackEntry = this._animator.AnimationState.GetCurrent(0);
				if (trackEntry != null)
				{
					if (this._isInteractaion)
					{
						this._audioManager.Play(this.AudioSettings.Interaction, AudioManager.EPlayMode.Single, -1f, false, AudioManager.EMixer.Sound, true);
					}
					if (!trackEntry.Loop)
					{
						// A non-looping animation restarts just after time zero at 1.1 speed. On
						// completion it freezes at its first frame.
						trackEntry.TrackTime = 0.001f;
						trackEntry.TimeScale = 1.1f;
						trackEntry.Complete += delegate(Spine.TrackEntry entry)
						{
							entry.TrackTime = 0.001f;
							entry.TimeScale = 0f;
						};
						return;
					}
				}
			}
			else if (this._jumpTweenSequence == null || !this._jumpTweenSequence.IsPlaying())
			{
				// This is reached only without a usable skeleton. A new hop is skipped while the
				// previous one is still playing.
				DOTween.Complete(base.transform, false);
				this._jumpTweenSequence = DOTween.Sequence();
				this._jumpTweenSequence.AppendCallback(delegate
				{
					if (this._isInteractaion)
					{
						this._audioManager.Play(this.AudioSettings.Interaction, AudioManager.EPlayMode.Single, -1f, false, AudioManager.EMixer.Sound, true);
					}
				});
				// The object rises 0.3 in 0.125 s and then returns to the y read when the sequence
				// was built, taking 0.25 s in all.
				this._jumpTweenSequence.Append(base.transform.DOMoveY(base.transform.position.y + 0.3f, 0.125f, false));
				this._jumpTweenSequence.Append(base.transform.DOMoveY(base.transform.position.y, 0.125f, false));
			}
		}

		protected virtual void DropResources(ResourceStack[] resources)
		{
			// Base and bonus stacks drop as separate effects and pushes, but the floating text
			// shows the combined copy. For example, Give wood 5 with bonus wood 2 drops 5 and 2
			// and floats 7.
			ResourceStack[] array = (from x in resources
				select x.Copy()).ToArray<ResourceStack>();
			if (this._isAdditionalResources)
			{
				array.ForEach(delegate(ResourceStack x)
				{
					x.ResourceCount += this._additionalResourceStacks.FirstOrDefault((ResourceStack y) => y.ResourceType == x.ResourceType)?.ResourceCount ?? 0;
				});
			}
			this._fxDropResourcesManager.DropResources(this.GetPosition(), resources, false);
			this._resourceManager.Push(resources);
			if (this._isAdditionalResources)
			{
				this._fxDropResourcesManager.DropResources(this.GetPosition(), this._additionalResourceStacks, true);
				this._resourceManager.Push(this._additionalResourceStacks);
			}
			this._fxFloatingResourcesManager.DropResources(this.GetPosition(), array, false);
		}

		[Inject]
		private void Construct(SceneManager sceneManager)
		{
			// The assert runs only once the scene is initialized. Non-interactable objects may
			// lack balance settings.
			if (sceneManager.IsInitialized())
			{
				Assert.That(this.BalanceSettings != null || !this.Interactable, "Balance settings is null on \"" + base.transform?.parent?.name + "/" + base.name + "\"");
			}
			// The renderer feeds GetBounds. The skeleton, if any, drives Jump and derived states.
			this._renderer = base.GetComponentInChildren<Renderer>();
			this._animator = base.GetComponent<SkeletonAnimation>();
		}

		public virtual void StartJolting()
		{
			if (this._joltingTweenSequence == null || !this._joltingTweenSequence.IsPlaying())
			{
				// The loop never ends: four 0.08 s steps swing ±7° about z, a 0.32 s cycle. It is
				// started only when none is playing.
				this._joltingTweenSequence = DOTween.Sequence().SetLoops(-1);
				this._joltingTweenSequence.Append(base.transform.DORotate(new Vector3(0f, 0f, 7f), 0.08f, RotateMode.Fast));
				this._joltingTweenSequence.Append(base.transform.DORotate(new Vector3(0f, 0f, 0f), 0.08f, RotateMode.Fast));
				this._joltingTweenSequence.Append(base.transform.DORotate(new Vector3(0f, 0f, -7f), 0.08f, RotateMode.Fast));
				this._joltingTweenSequence.Append(base.transform.DORotate(new Vector3(0f, 0f, 0f), 0.08f, RotateMode.Fast));
			}
		}

		public virtual void StopJolting()
		{
			if (this._joltingTweenSequence != null && this._joltingTweenSequence.IsPlaying())
			{
				this._joltingTweenSequence.Kill(false);
				// After the kill, the object eases back upright over 0.1 s.
				base.transform.DORotate(new Vector3(0f, 0f, 0f), 0.1f, RotateMode.Fast);
			}
		}

		private Vector3 FlipOnX(Vector3 original)
		{
			// For example, offset (1, 2, 0) with lossy scale x of -1 becomes (-1, 2, 0).
			return new Vector3(original.x * Mathf.Sign(base.transform.lossyScale.x), original.y, original.z);
		}

		public bool Interactable = true;

		/// <summary>
		/// These are the StartPack stacks already limited to Give types. They are read only while
		/// _isAdditionalResources is true.
		/// </summary>
		protected ResourceStack[] _additionalResourceStacks;

		protected SkeletonAnimation _animator;

		[Inject]
		protected AudioManager _audioManager;

		[Inject]
		protected AviabilityHandler _aviabilityHandler;

		[Inject]
		protected FXDropResourcesManager _fxDropResourcesManager;

		[Inject]
		protected FXFloatingResourcesManager _fxFloatingResourcesManager;

		[Inject]
		protected FXPlayer _fxPlayer;

		[Inject]
		protected IGameItemSpawner _gameItemSpawner;

		[Inject]
		protected DevModeManager _devModeManager;

		/// <summary>
		/// Set by ReinitPosition. Vector3.zero means not cached.
		/// </summary>
		protected Vector3 _initializePosition;

		protected bool _isAdditionalResources;

		private bool _isApplyingBonus;

		/// <summary>
		/// Set by ApplyHammerBonus and cleared by Enter.
		/// </summary>
		private bool _isIgnoreOnFinishedFX;

		protected bool _isInteractaion;

		private Sequence _joltingTweenSequence;

		/// <summary>
		/// Protected so that derived Jump overrides can share the same guard against overlapping
		/// hops.
		/// </summary>
		protected Sequence _jumpTweenSequence;

		[Inject]
		protected MaterialAnimator _materialAnimator;

		[Inject]
		protected IPathController _pathController;

		protected Renderer _renderer;

		[Inject]
		protected ResourceManager _resourceManager;

		[Inject]
		protected SignalBus _signalBus;

		[Inject]
		protected SpellManager _spellManager;

		public Game.Entities.Settings.AudioSettings AudioSettings;

		public BalanceSettings BalanceSettings;

		public FXSettings FXSettings;

		public GoalAttentionSettings GoalAttentionSettings;

		public HammerBonusSettings HammerBonusSettings;

		public HighlightSettings HighlightSettings;

		public HintSettings HintSettings;

		public GamepadTargetSettings GamepadTargetSetting;

		public OutlineSettings OutlineSettings;

		public PathSettings PathSettings;

		public ProgressBarSettings ProgressBarSettings;

		public TaskMarkerSettings TaskMarkerSettings;
	}
}
