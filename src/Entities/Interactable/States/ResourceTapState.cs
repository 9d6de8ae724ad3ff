/*
 * Turns a tappable object into a resource pickup. While the state is active the object wobbles on
 * an endless tween. Finishing the interaction scales the stored resource stacks by the multiplier,
 * runs the base finish and drops them. SetResourceStack stores the stacks and picks the sprite,
 * and an icon given earlier through SetOverrideIcon takes precedence over the looked-up resource
 * icon.
 */
using System.Linq;
using DG.Tweening;
using Game.Entities.Enums;
using Game.Managers.AudioManager;
using Game.Managers.BoosterManager.Interfaces;
using Game.UI.Interfaces;
using UnityEngine;
using Zenject;
using Game.Helpers;

#pragma warning disable 0649

namespace Game.Entities.Interactable.States
{
	public class ResourceTapState : TapableState
	{
		private Sprite _overrideIcon;
		private Sequence _sequence;
		protected ResourceStack[] _stack;

		[Inject]
		private IUIIconLocator _uiIconLocator;

		public override void Enter()
		{
			base.Enter();
			_sequence = DOTween.Sequence();
			// Each loop waits 1.5 seconds, then shakes between +7 and -7 degrees around z for 0.7
			// seconds in total (0.05 + 6 × 0.1 + 0.05) and settles back at zero. SetLoops(-1)
			// repeats this until Exit kills the sequence.
			_sequence
				.AppendInterval(1.5f)
				.Append(transform.DORotate(Vector3.forward * 7, 0.05f))
				.Append(transform.DORotate(-Vector3.forward * 7, 0.1f))
				.Append(transform.DORotate(Vector3.forward * 7, 0.1f))
				.Append(transform.DORotate(-Vector3.forward * 7, 0.1f))
				.Append(transform.DORotate(Vector3.forward * 7, 0.1f))
				.Append(transform.DORotate(-Vector3.forward * 7, 0.1f))
				.Append(transform.DORotate(Vector3.forward * 7, 0.1f))
				.Append(transform.DORotate(-Vector3.zero, 0.05f))
				.SetLoops(-1);
		}

		public override void Exit()
		{
			base.Exit();
			_sequence.Kill();
		}

		public override void OnInteractionFinished(int multiplier = 1)
		{
			// With no stacks assigned, finishing does nothing at all, not even the base finish.
			if (_stack != null)
			{
				// Scaled copies: the stacks may be the provider's own settings.
				_stack = _stack.Select(x => x * multiplier).ToArray();

				base.OnInteractionFinished(multiplier);
				DropResources(_stack);
			}
		}

		public virtual void SetResourceStack(ResourceStack[] stack)
		{
			_stack = stack;
			if (_overrideIcon != null)
			{
				(_renderer as SpriteRenderer).sprite = _overrideIcon;
				return;
			}

			// Only the first stack's resource type picks the icon, so the array needs at least one
			// element. With no locator injected, the sprite is left unchanged.
			_uiIconLocator?.GetResourceIconAsync(_stack[0].ResourceType,
				sprite => { (_renderer as SpriteRenderer).sprite = sprite; });
		}

		public void SetOverrideIcon(Sprite overrideIcon)
		{
			_overrideIcon = overrideIcon;
		}
	}
}
