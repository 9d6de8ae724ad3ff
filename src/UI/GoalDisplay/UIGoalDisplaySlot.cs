/*
 * One slot in the goal display: it shows a goal's icon and current count, marks the goal complete
 * and raises a tooltip for it. Construct receives images, text, sprite and goal from its own
 * container, sets the sprite, hides both marks and subscribes to progress and completion.
 * Initialize then writes the starting count, and OnDestroy unsubscribes. Both handlers ignore
 * signals carrying any other goal instance, compared by reference.
 */
using System;
using DG.Tweening;
using Game.Managers.GoalManager.Interfaces;
using Game.Managers.GoalManager.Signals;
using Game.UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.GoalDisplay
{
    public class UIGoalDisplaySlot : UITooltipProvider, IInitializable
    {
        private Image _countBack;
        private IGoal _goal;
        private Image _image;
        private Image _mark;
        private Image _markExclam;
        private SignalBus _signalBus;
        private Text _textField;

        public void Initialize()
        {
            _textField.text = _goal.GetCurrentCount().ToString();
        }

        [Inject]
        public void Construct([Inject(Id = "Icon")] Image icon,
            [Inject(Id = "MarkComplete")] Image mark,
            [Inject(Id = "MarkNoComplete")] Image markExclam,
            [Inject(Id = "CountBackground")] Image countBack,
            Text textField,
            Sprite sprite,
            IGoal goal,
            SignalBus signalBus)
        {
            _mark = mark;
            _markExclam = markExclam;
            _goal = goal;
            _countBack = countBack;
            _signalBus = signalBus;
            _textField = textField;
            _image = icon;

            _image.sprite = sprite;
            _mark.enabled = false;
            _markExclam.enabled = false;

            _signalBus.Subscribe<GoalProgressUpdated>(OnGoalProgress);
            _signalBus.Subscribe<GoalCompleteSignal>(OnGoalComplete);
        }

        public override void ShowTooltip()
        {
            _signalBus.Fire(new ShowTooltipSignal()
            {
                SignalTooltipPosition = GetTooltipPosition(),
                SignalTooltipId = GetTooltipID()
            });
        }

        public string GetIconName()
        {
            return _goal.GetGoalIcon();
        }

        public string GetId()
        {
            return _goal.GetId();
        }

        private void OnGoalProgress(GoalProgressUpdated obj)
        {
            if (obj.IGoal == _goal)
            {
                _textField.text = _goal.GetCurrentCount().ToString();
            }
        }

        private void OnGoalComplete(GoalCompleteSignal obj)
        {
            if (obj.IGoal == _goal)
            {
                _textField.text = _goal.GetCurrentCount().ToString();
                // On completion the count text is hidden and only the complete mark stays visible.
                _textField.enabled = false;
                _mark.enabled = true;
                _markExclam.enabled = false;
            }
        }

        public void Highlighter()
        {
            // One highlight at a time: a call while the material is still tweening is ignored.
            if (DOTween.IsTweening(_image.material)) return;

            _image.material.SetFloat("_HighlightU", 1);
            _image.material.SetFloat("_HighlightV", 1);

            // Over one second, visibility rises to 0.5 and falls back to 0 in two half-second
            // steps. In parallel, U moves from 1 to -0.2 and V from 1 to 0.5, since Insert at 0
            // starts them with the sequence.
            DOTween.Sequence()
                .Append(_image.material.DOFloat(0.5f, "_HighlightVisibility", 0.5f))
                .Append(_image.material.DOFloat(0, "_HighlightVisibility", 0.5f))
                .Insert(0, _image.material.DOFloat(-0.2f, "_HighlightU", 1f))
                .Insert(0, _image.material.DOFloat(0.5f, "_HighlightV", 1f));
        }

        private void OnDestroy()
        {
            // Null-conditional because _signalBus stays null if the object is destroyed before
            // Construct ran.
            _signalBus?.Unsubscribe<GoalProgressUpdated>(OnGoalProgress);
            _signalBus?.Unsubscribe<GoalCompleteSignal>(OnGoalComplete);
        }

        public override Vector3 GetTooltipPosition()
        {
            return gameObject.transform.position;
        }

        public override string GetTooltipID()
        {
            // Tooltip ids are the goal id with a "goal." prefix.
            return "goal." + GetId();
        }

        public class Factory : PlaceholderFactory<IGoal, Sprite, UIGoalDisplaySlot>
        {
        }
    }
}
