/*
 * Shows one resource's count in a slot and eases the text toward the ResourceManager count each
 * frame. The factory supplies the slot's type and icon sprite, and ResourceChangedSignal updates
 * the target count. When a task fails for lack of this resource, the background flashes and the
 * arrow nudges sideways. VisibleSlot and UnvisibleSlot start and stop an endless version of the
 * same flash. Initialize fetches the background Image that every flash uses, so it must run before
 * any flash.
 */
using System.Globalization;
using DG.Tweening;
using Game.Entities;
using Game.Entities.Enums;
using Game.Managers.ResourceManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.TaskManager.Signals;
using Game.UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.UI.ResourceDisplay
{
    public class UIResourceDisplaySlot : UITooltipProvider, IInitializable
    {
        /// <summary>
        /// Scales the easing step in Update; a higher value closes the gap faster.
        /// </summary>
        private readonly float _lerpSpeed = 10f;
        private Image _arrow;
        private Image _background;
        /// <summary>
        /// The displayed value is a float so that it can ease between integer counts; _realValue is
        /// the target read from ResourceManager.
        /// </summary>
        private float _currentValue;
        private Image _image;
        private int _realValue;
        private ResourceManager _resourceManager;
        private EResourceType _resourceType;
        private Sequence _sequence;
        private SignalBus _signalBus;
        private Text _textField;
        
        public void Initialize()
        {
            _currentValue = _resourceManager.GetResourceCount(_resourceType);
            _realValue = _resourceManager.GetResourceCount(_resourceType);
            _textField.text = _currentValue.ToString(CultureInfo.CurrentCulture);
            _signalBus.Subscribe<TaskCreationFailedNotEnoughResourcesSignal>(OnNotEnoughResources);
            _background = GetComponent<Image>();
        }

        [Inject]
        public void Construct(
            EResourceType resourceType,
            [Inject(Id = "Icon")] Image icon,
            Text textField,
            Sprite sprite,
            [Inject(Id = "Arrow")] Image arrow,
            SignalBus signalBus,
            ResourceManager resourceManager,
            ISaveManager saveManager)
        {
            _signalBus = signalBus;
            _resourceType = resourceType;
            _resourceManager = resourceManager;
            _textField = textField;
            _image = icon;
            _arrow = arrow;
            // The arrow stays hidden until a not-enough-resources nudge shows it.
            _arrow.enabled = false;
            _image.sprite = sprite;
            // Subscribed here, before Initialize, so count changes are tracked from construction;
            // OnDestroy removes both subscriptions.
            _signalBus.Subscribe<ResourceChangedSignal>(OnResourceChanged);
        }

        public override void ShowTooltip()
        {
            var signal = new ShowTooltipSignal
            {
                SignalTooltipPosition = GetTooltipPosition(),
                SignalTooltipId = GetTooltipID()
            };
            _signalBus.Fire(signal);
        }

        private void Update()
        {
            if (Mathf.RoundToInt(_currentValue) != _realValue)
            {
                // The step is proportional to the remaining gap, so the value slows as it nears
                // the target. Example: going from 0 to 100 with deltaTime 0.016, the first step is
                // 0.016 * 100 * 10 = 16, which gives 16. Once deltaTime * 10 reaches 1, the step
                // covers the whole gap and MoveTowards lands on the target.
                _currentValue = Mathf.MoveTowards(_currentValue, _realValue, Time.deltaTime * Mathf.Abs(_realValue - _currentValue) * _lerpSpeed);
                _textField.text = Mathf.RoundToInt(_currentValue).ToString();
            }
        }
        
        private void OnResourceChanged()
        {
            // Skips the punch while a tween is already running on the text, so that punches do not
            // stack.
            if (!DOTween.IsTweening(_textField.rectTransform))
            {
                // Punches the scale by 0.1 on each axis for 0.5 seconds, with vibrato 10 and
                // elasticity 1.
                _textField.rectTransform.DOPunchScale(Vector3.one * 0.1f, 0.5f, 10, 1);
            }
            _realValue = _resourceManager.GetResourceCount(_resourceType);
        }

        private void OnDestroy()
        {
            _signalBus?.Unsubscribe<ResourceChangedSignal>(OnResourceChanged);
            _signalBus?.Unsubscribe<TaskCreationFailedNotEnoughResourcesSignal>(OnNotEnoughResources);
        }
        
        public EResourceType GetResourceType()
        {
            return _resourceType;
        }

        public void VisibleSlot()
        {
            // A flash that is still playing is stopped and its color reset before the looping
            // flash replaces it.
            if (_sequence?.IsPlaying() ?? false)
            {
                UnvisibleSlot();
            }

            // One cycle is four 0.25-second steps, pink then white twice, for 1 second in total;
            // SetLoops(-1) repeats it until UnvisibleSlot kills it.
            _sequence = DOTween.Sequence()
                .Append(_background.DOColor(new Color(1f, 0.5f, 0.5f, 1f), 0.25f))
                .Append(_background.DOColor(new Color32(255, 255, 255, 255), 0.25f))
                .Append(_background.DOColor(new Color(1f, 0.5f, 0.5f, 1f), 0.25f))
                .Append(_background.DOColor(new Color32(255, 255, 255, 255), 0.25f))
                .SetLoops(-1)
                .OnComplete(() => _background.color = new Color32(255, 255, 255, 255));
        }

        public void UnvisibleSlot()
        {
            // Kill(true) completes the sequence before killing it; the next line sets white in
            // either case.
            _sequence.Kill(true);
            _background.color = new Color32(255, 255, 255, 255);
        }
        
        private void OnNotEnoughResources(TaskCreationFailedNotEnoughResourcesSignal signal)
        {
            // Acts only when this slot's type is among the missing stacks; a single 1-second flash
            // runs unless one is already playing.
            foreach (var resource in signal.Stacks)
            {
                if (resource.ResourceType == _resourceType)
                {
                    if (!(_sequence?.IsPlaying() ?? false))
                    {
                        _sequence = DOTween.Sequence()
                            .Append(_background.DOColor(new Color(1f, 0.5f, 0.5f, 1f), 0.25f))
                            .Append(_background.DOColor(new Color32(255, 255, 255, 255), 0.25f))
                            .Append(_background.DOColor(new Color(1f, 0.5f, 0.5f, 1f), 0.25f))
                            .Append(_background.DOColor(new Color32(255, 255, 255, 255), 0.25f));
                    }

                    // The arrow's enabled flag prevents overlapping nudges and is cleared when the
                    // sequence completes.
                    if (!_arrow.enabled)
                    {
                        _arrow.enabled = true;
                        // Every target comes from the arrow's position when the sequence is built.
                        // The arrow holds, then alternates between that start and 0.15 units to
                        // the right, and ends where it began. Eight 0.11-second steps plus one
                        // 0.12-second step total 1 second.
                        DOTween.Sequence()
                            .Append(_arrow.transform.DOMove(_arrow.transform.position, 0.11f))
                            .Append(_arrow.transform.DOMove(
                                _arrow.transform.position + new Vector3(1f, 0f) * 0.15f, 
                                0.11f))
                            .Append(_arrow.transform.DOMove(_arrow.transform.position, 0.11f))
                            .Append(_arrow.transform.DOMove(
                                _arrow.transform.position + new Vector3(1f, 0f) * 0.15f, 
                                0.11f))
                            .Append(_arrow.transform.DOMove(_arrow.transform.position, 0.11f))
                            .Append(_arrow.transform.DOMove(
                                _arrow.transform.position + new Vector3(1f, 0f) * 0.15f, 
                                0.11f))
                            .Append(_arrow.transform.DOMove(_arrow.transform.position, 0.11f))
                            .Append(_arrow.transform.DOMove(
                                _arrow.transform.position + new Vector3(1f, 0f) * 0.15f,
                                0.11f))
                            .Append(_arrow.transform.DOMove(_arrow.transform.position, 0.12f))
                            .OnComplete(() => _arrow.enabled = false);
                    }
                }
            }
        }

        public override string GetTooltipID()
        {
            return _resourceType.ToString();
        }
        
        public override Vector3 GetTooltipPosition()
        {
            return transform.position;
        }

        /// <summary>
        /// Its arguments match the factory binding in UIResourceDisplayInstaller: the resource type
        /// and its icon sprite.
        /// </summary>
        public class Factory : PlaceholderFactory<EResourceType, Sprite, UIResourceDisplaySlot>
        {
        }
    }
}
