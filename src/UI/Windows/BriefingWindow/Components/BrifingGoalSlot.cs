/*
 * Shows one briefing goal as an icon with a count, and fires a tooltip request for it. SetGoal
 * must run before any tooltip call, since the tooltip id is built from the stored goal. The icon
 * arrives asynchronously and resizes its AspectRatioFitter to the sprite's proportions.
 */
using Game.Managers.GoalManager.Interfaces;
using Game.UI.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Game.UI.Tooltip;

namespace Game.UI.Windows.BriefingWindow.Components
{
    public class BrifingGoalSlot : TooltipComponent
    {
        [SerializeField] 
        private Text _count;
        [SerializeField] 
        private Image _icon;
        
        private IUIIconLocator _uiIconLocator;
        
        private IGoal _goal;
        private SignalBus _signalBus;
        
        [Inject]
        public void Costruct(IUIIconLocator uiIconLocator,
            SignalBus signalBus)
        {
            _signalBus = signalBus;

            _uiIconLocator = uiIconLocator;
        }

        public override void ShowTooltip()
        {
            // Asks for the tooltip on the global canvas, placed at the icon's position.
            _signalBus.Fire<ShowTooltipSignal>(new ShowTooltipSignal()
            {
                SignalTooltipPosition = GetTooltipPosition(),
                SignalTooltipId = GetTooltipID(),
                IsGlobalCanvas = true
            });   
        }
        public override Vector3 GetTooltipPosition()
        {
            return _icon.GetComponent<RectTransform>().position;
        }
        public override string GetTooltipID()
        {
            // For a goal whose id is "gems" the id becomes "goal.gems".
            return $"goal.{_goal.GetId()}";
        }

        public void SetGoal(IGoal newGoal)
        {
            _goal = newGoal;

            // A total count of zero shows no number at all instead of "0".
            _count.text = newGoal.GetTotalCount() == 0 ? "" : newGoal.GetTotalCount().ToString();
            
            // The icon callback may run later. A null sprite leaves the previous icon in place.
            _uiIconLocator.GetGoalIconAsync(newGoal, x =>
            {
                if (x != null)
                {
                    _icon.sprite = x;
                    // A 128 by 64 sprite gives an aspect ratio of 2.
                    float aspectRatio = (_icon.sprite.rect.width / _icon.sprite.rect.height);
                    AspectRatioFitter aspectRatioFitter = _icon.GetComponent<AspectRatioFitter>();
                    if (aspectRatioFitter)
                    {
                        aspectRatioFitter.aspectRatio = aspectRatio;
                    }
                }
            });
        }
    }
}
