/*
 * Keeps a recording arrow animated. Its parent pulses between scale 1 and 0.9, and the shine image
 * fades between alpha 1 and 0.2, both in endless two-second loops. A shiny effect also sweeps
 * across the arrow at random intervals.
 */
using Coffee.UIExtensions;
using DG.Tweening;
using Game.Entities.Interactable.Interfaces;
using Game.Helpers;
using UnityEngine;
using UnityEngine.UI;

public class RecArrowAnimation : MonoBehaviour, IBounds
{
	private Timer _timer = new Timer(10f);

	[SerializeField]
	private Image _arrowShine;

	private ShinyEffectForUGUI _shinyEffect;

	private void Start()
	{
		_timer.Append(Random.Range(0f, 10f));
		DOTween.Sequence().Append(base.transform.parent.DOScale(0.9f, 1f)).Append(base.transform.parent.DOScale(1f, 1f))
			.SetLoops(-1);
		DOTween.Sequence().Append(_arrowShine.DOFade(0.2f, 1f)).Append(_arrowShine.DOFade(1f, 1f))
			.SetLoops(-1);
		_shinyEffect = GetComponent<ShinyEffectForUGUI>();
	}

	private void Update()
	{
		// On each due tick the sweep tweens location from 1 to 0 over 1.8 s, and the timer
		// restarts with a random 8 to 12 s.
		if (_timer.Tick() && _shinyEffect != null)
		{
			_shinyEffect.location = 1f;
			DOTween.To(() => _shinyEffect.location, delegate(float value)
			{
				_shinyEffect.location = value;
			}, 0f, 1.8f);
			_timer.Restart(Random.Range(8f, 12f));
		}
	}

	public Bounds GetBounds()
	{
		return new Bounds(base.transform.position + new Vector3(0f, 0f, 0f), Vector3.one * 0.4f);
	}
}
