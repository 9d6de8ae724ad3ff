/*
 * Shrinks the target to ScaleMultiply times its starting scale while pressed and restores it on
 * release, using 0.1 s linear tweens. Awake falls back to this transform and records the starting
 * scale.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.UI.Windows.Components
{
	public class ButtonScaleAnimationComponent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		public Transform TargetTransform;

		private Vector3 _originalScale = Vector3.one;
		public float ScaleMultiply = 0.95f;

		public void OnPointerDown(PointerEventData eventData)
		{
			// Example: a starting scale of (1,1,1) with 0.95 tweens to (0.95,0.95,0.95).
			TargetTransform.DOScale(_originalScale * ScaleMultiply, 0.1f).SetEase(Ease.Linear);
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			// Completes the press tween first, so the release tween starts from the fully shrunk
			// scale.
			TargetTransform.DOComplete(transform);
			TargetTransform.DOScale(_originalScale, 0.1f).SetEase(Ease.Linear);
		}

		private void Awake()
		{
			if (TargetTransform == null)
			{
				TargetTransform = transform;
			}

			_originalScale = TargetTransform.localScale;
		}
	}
}
