/*
 * Shows a tooltip once the pointer has stayed over the element for half a second and hides it when
 * the pointer leaves. The tooltip's position, id and canvas choice are sent through a
 * ShowTooltipSignal.
 */
using Game.UI.Tooltip;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

public class TooltipComponent : UITooltipProvider
{
	private SignalBus _signalBus;

	[SerializeField]
	private bool _isGlobalCanvas = true;

	[SerializeField]
	private RectTransform _rectTransform;

	private readonly float _touchPressDelay = 0.5f;

	private bool _isTouchPressed;

	private float _tooltipTimer;

	[Inject]
	public void Construct(SignalBus signalBus)
	{
		_signalBus = signalBus;
	}

	public override void ShowTooltip()
	{
		_signalBus.Fire(new ShowTooltipSignal
		{
			SignalTooltipPosition = GetTooltipPosition(),
			SignalTooltipId = GetTooltipID(),
			IsGlobalCanvas = _isGlobalCanvas
		});
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{
		_isTouchPressed = true;
		_tooltipTimer = _touchPressDelay;
	}

	public override void OnPointerExit(PointerEventData eventData)
	{
		_isTouchPressed = false;
		_tooltipTimer = _touchPressDelay;
		HideTooltip();
	}

	/// <summary>
	/// Counts down by frame time; at 60 fps the 0.5 s delay spans about 30 frames. The tooltip is
	/// then shown once, and the countdown stays stopped until the next pointer enter.
	/// </summary>
	private void Update()
	{
		if (_isTouchPressed)
		{
			if (_tooltipTimer > 0f)
			{
				_tooltipTimer -= Time.deltaTime;
			}
			else
			{
				ShowTooltip();
				_isTouchPressed = false;
			}
		}
	}

	public override Vector3 GetTooltipPosition()
	{
		return _rectTransform.position;
	}

	public override string GetTooltipID()
	{
		return _tooltipId;
	}
}
