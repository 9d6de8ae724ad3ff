/*
 * Drives one spell button through three states: locked, available and applying. Outside code feeds
 * charge through SetProgress, which fills the Fill image scaled between the min and max values and
 * switches to available once the charge reaches the max and the availability handler allows the
 * spell. A click applies the spell through the spell manager, fires audio and achievement signals
 * and enters the applying state. In that state Update counts the spell's balance time down on the
 * IconOn fill, then returns to locked. ChangeState runs each state's visuals: two effects parented
 * to the Fill image and DOTween scale sequences on the icon images.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Effects.FXPlayer;
using Game.Entities;
using Game.Managers.SocialPlatformManager.Signals;
using Game.Managers.SpellManager;
using Game.UI.Tooltip;
using Game.UI.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Game.Managers.SpellManager.Signals;

namespace Game.UI.SpellBar
{
    public class UISpellButton : UITooltipProvider
    {
        public class Factory : PlaceholderFactory<ESpellType, UISpellButton>
        {
        }

        /// <summary>
        /// Only Aviability enables the button; Lock and Applying disable it.
        /// </summary>
        private enum EState
        {
            Aviability,
            Lock,
            Applying
        }

        /// <summary>
        /// Child images keyed by GameObject name, filled in Construct.
        /// </summary>
        private Dictionary<string, Image> _images = new();
        
        public Button Button;
        
        private GameObject _applyingEffect;
        private GameObject _aviabilityEffect;
        private ESpellType _eSpellType;
        private FXPlayable _fxPlayableAviability;
        private FXPlayable _fxPlayableApplying;
        private FXPlayer _fxPlayer;
        /// <summary>
        /// SetProgress maps progress between these bounds onto the Fill amount; they start at 0 and
        /// 1.
        /// </summary>
        private float _minValue;
        private float _maxValue = 1;
        private RectTransform _rectTransform;
        private Sequence _sequence;
        private Sequence _sequenceBack;
        private SignalBus _signalBus;
        private Game.Managers.SpellManager.SpellManager _spellManager;
        private EState _state;
        /// <summary>
        /// _timeout is the time left in Applying, and _timer is the full duration taken from the
        /// spell's balance settings.
        /// </summary>
        private float _timeout;
        private float _timer;
        private RectTransform _tutorial;
        public Action Click;

        private float _value;

        private SpellAviabilityHandler _spellAviabilityHandler;

        [Inject]
        public void Construct(
            ESpellType eSpellType,
            List<Image> images,
            Button button,
            FXPlayer fxPlayer,
            RectTransform tutorial,
            SpellAviabilityHandler spellAviabilityHandler,
            IUIIconLocator uiIconLocator,
            Game.Managers.SpellManager.SpellManager spellManager,
            [Inject(Id = "AviabilitySpellEffect")] GameObject aviabilityEffect,
            [Inject(Id = "ApplyingSpellEffect")] GameObject applyingEffect,
            SignalBus signalBus
        )
        {
            Button = button;
            _eSpellType = eSpellType;
            _fxPlayer = fxPlayer;
            _signalBus = signalBus;
            _spellManager = spellManager;
            _rectTransform = GetComponent<RectTransform>();
            Button.onClick.AddListener(ButtonClick);

            _aviabilityEffect = aviabilityEffect;
            _applyingEffect = applyingEffect;
            _tutorial = tutorial;
            _spellAviabilityHandler = spellAviabilityHandler;

            // List.Find yields null for a missing name, and only the icon-loading callbacks below
            // check for that.
            _images = new Dictionary<string, Image>
            {
                { "IconOn", images.Find(x => x.name == "IconOn") },
                { "IconOff", images.Find(x => x.name == "IconOff") },
                { "IconBackOff", images.Find(x => x.name == "IconBackOff") },
                { "IconBackOn", images.Find(x => x.name == "IconBackOn") },
                { "Fill", images.Find(x => x.name == "Fill") }
            };

            // The sprite arrives in a callback that may run later, so the image is checked before
            // it is used.
            uiIconLocator.GetSpellIconAsync(eSpellType, "On", sprite =>
            {
                if (_images["IconOn"] != null) _images["IconOn"].sprite = sprite;
            });
            uiIconLocator.GetSpellIconAsync(eSpellType, "Off", sprite =>
            {
                if (_images["IconOff"] != null) _images["IconOff"].sprite = sprite;
            });
            // The state field starts at its default, Aviability, so zero progress takes the min
            // branch and switches to Lock; the ChangeState(Lock) below then returns early.
            SetProgress(0);
            _timer = _spellManager.GetSpellBalanceSettings(_eSpellType).Time;

            ChangeState(EState.Lock);

            // Each effect is created once, parented to Fill and stopped at once, so ChangeState
            // can replay it later.
            _fxPlayableAviability = _fxPlayer.Play(_aviabilityEffect, new TransformPositionProvider(_images["Fill"].transform), .5f);
            _fxPlayableAviability.gameObject.transform.SetParent(_images["Fill"].transform);
            _fxPlayableAviability.gameObject.transform.localPosition = Vector3.zero;
            _fxPlayableAviability?.Stop();

            _fxPlayableApplying = _fxPlayer.Play(_applyingEffect, new TransformPositionProvider(_images["Fill"].transform), -1);
            _fxPlayableApplying?.Stop();
        }

        /// <summary>
        /// Enters Applying first, which disables the button and starts the countdown, then applies
        /// the spell and fires the signals.
        /// </summary>
        public void ButtonClick()
        {
            ChangeState(EState.Applying);

            _spellManager.ApplySpell(_eSpellType);
            Click?.Invoke();
            _signalBus.Fire(new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick });
            _signalBus.Fire(new AchievementProgressedSignal { Event = "use_spell" });
            _signalBus.Fire(new AchievementProgressedSignal { Event = "use_spell_20" });
        }

        /// <summary>
        /// Counts down only in Applying: with a balance Time of 10 and 4 seconds elapsed, _timeout
        /// is 6 and the IconOn fill is 0.6; once _timeout reaches zero the button returns to Lock.
        /// </summary>
        private void Update()
        {
            if (_state == EState.Applying)
                if (_timeout > 0)
                {
                    _timeout -= Time.deltaTime;
                    _images["IconOn"].fillAmount = _timeout / _timer;
                }
                else
                {
                    ChangeState(EState.Lock);
                }
        }

        public Transform GetTutorial()
        {
            return _tutorial;
        }

        /// <summary>
        /// Takes max first, then min.
        /// </summary>
        public void SetMinMaxValue(float max, float min)
        {
            _minValue = min;
            _maxValue = max;
        }

        /// <summary>
        /// With min 0 and max 10: in Lock, progress 4 takes the last branch and fills 0.4; progress
        /// 10 with the spell allowed sets Fill to 1, fires SpellReadySignal and enters Aviability;
        /// progress 10 with the spell not allowed falls through and only fills to 1. In Applying,
        /// only the fill changes.
        /// </summary>
        public void SetProgress(float progress)
        {
            if (progress >= _maxValue && _spellAviabilityHandler.CheckSpellAviability(_eSpellType) && _state != EState.Aviability && _state != EState.Applying)
            {
                _images["Fill"].fillAmount = 1;
                _signalBus.Fire(new SpellReadySignal()); 
                ChangeState(EState.Aviability);
            }
            else if (progress <= _minValue && _state != EState.Lock && _state != EState.Applying)
            {
                _images["Fill"].fillAmount = 0;
                ChangeState(EState.Lock);
            }
            else
            {
                // A partial charge while available sends the button back to Lock.
                if (progress > _minValue && progress < _maxValue && _state != EState.Lock && _state != EState.Applying)
                    ChangeState(EState.Lock);
                _images["Fill"].fillAmount = (progress - _minValue) / (_maxValue - _minValue);
            }
        }

        public RectTransform GetRectTransform()
        {
            return _rectTransform;
        }

        public RectTransform GetFillTransform()
        {
            return _images["Fill"].rectTransform;
        }

        public ESpellType GetSpellType()
        {
            return _eSpellType;
        }

        private void OnDestroy()
        {
            Button.onClick.RemoveListener(ButtonClick);
        }

        /// <summary>
        /// Repeated requests for the current state are ignored, so each state's visuals run once
        /// per entry.
        /// </summary>
        private void ChangeState(EState state)
        {
            if (_state == state) return;
            _state = state;
            switch (_state)
            {
                case EState.Aviability:
                    _images["IconOn"].fillAmount = 1;
                    _fxPlayableAviability.gameObject.SetActive(true);
                    _fxPlayableAviability.Play();
                    _fxPlayableAviability.gameObject.transform.parent = _images["Fill"].transform;
                    _fxPlayableAviability.gameObject.transform.localPosition = Vector3.zero;
                    PlaySpellButtonAnimation();
                    Button.enabled = true;
                    break;
                // Resetting _timeout here starts the countdown that Update reads.
                case EState.Applying:
                    Button.enabled = false;
                    _timeout = _timer;
                    _fxPlayableApplying.gameObject.SetActive(true);
                    _fxPlayableApplying.Play();
                    _fxPlayableApplying.gameObject.transform.parent = _images["Fill"].transform;
                    _fxPlayableApplying.gameObject.transform.localPosition = Vector3.zero;
                    RevertSpellButtonAnimation();
                    break;
                // Shows the off icons again, which AnimationIcon hides, and snaps all icon scales
                // back to 1.
                case EState.Lock:
                    _fxPlayableApplying?.Stop();
                    _images["IconOff"].enabled = true;
                    _images["IconBackOff"].enabled = true;
                    RevertSpellButton();
                    Button.enabled = false;
                    break;
            }
        }

        public bool IsAviability()
        {
            return _state == EState.Aviability;
        }

        private void RevertSpellButtonAnimation()
        {
            StopSequences();
            RevertAnimationIcon();
        }

        private void RevertSpellButton()
        {
            StopSequences();
            RevertIcon();
        }

        private void PlaySpellButtonAnimation()
        {
            StopSequences();
            AnimationIcon();
        }

        /// <summary>
        /// Scales the icons back to 1 over the spell's full duration, in step with the countdown in
        /// Update.
        /// </summary>
        private void RevertAnimationIcon()
        {
            var time = _timer;
            _sequenceBack = DOTween.Sequence().Append(_images["IconBackOn"].transform.DOScale(Vector3.one, time))
                .Insert(0f, _images["IconBackOff"].transform.DOScale(Vector3.one, time));

            _sequence = DOTween.Sequence().Append(_images["IconOn"].transform.DOScale(Vector3.one, time))
                .Insert(0f, _images["IconOff"].transform.DOScale(Vector3.one, time));
        }

        /// <summary>
        /// A duration of 0 makes the scale reset immediate.
        /// </summary>
        private void RevertIcon()
        {
            _sequenceBack = DOTween.Sequence().Append(_images["IconBackOn"].transform.DOScale(Vector3.one, 0))
                .Insert(0f, _images["IconBackOff"].transform.DOScale(Vector3.one, 0));

            _sequence = DOTween.Sequence().Append(_images["IconOn"].transform.DOScale(Vector3.one, 0))
                .Insert(0f, _images["IconOff"].transform.DOScale(Vector3.one, 0));
        }

        /// <summary>
        /// Kills only sequences still playing, so a new animation does not fight an old one.
        /// </summary>
        private void StopSequences()
        {
            if (_sequence?.IsPlaying() == true) _sequence.Kill();
            if (_sequenceBack?.IsPlaying() == true) _sequenceBack.Kill();
        }

        /// <summary>
        /// Over 0.5 s the on and off images grow to 1.7x; at 0.5 s the off images hide and the on
        /// images appear, then the on images shrink to 1.5x over another 0.5 s and stay enlarged
        /// until a revert.
        /// </summary>
        private void AnimationIcon()
        {
            var sp1 = 1.7f;
            var sp2 = 1.5f;
            var time = .5f;
            _sequenceBack = DOTween.Sequence()
                .Append(_images["IconBackOn"].transform.DOScale(Vector3.one * sp1, time))
                .AppendCallback(() => { _images["IconBackOn"].enabled = true; })
                .Append(_images["IconBackOn"].transform.DOScale(Vector3.one * sp2, time))
                .Insert(0f, _images["IconBackOff"].transform.DOScale(Vector3.one * sp1, time))
                .InsertCallback(time, () => { _images["IconBackOff"].enabled = false; });

            _sequence = DOTween.Sequence()
                .Append(_images["IconOn"].transform.DOScale(Vector3.one * sp1, time))
                .AppendCallback(() => { _images["IconOn"].enabled = true; })
                .Append(_images["IconOn"].transform.DOScale(Vector3.one * sp2, time))
                .Insert(0f, _images["IconOff"].transform.DOScale(Vector3.one * sp1, time))
                .InsertCallback(time, () => { _images["IconOff"].enabled = false; });
        }

        #region Tooltip
        /// <summary>
        /// The tooltip id is the spell type's enum name.
        /// </summary>
        public override string GetTooltipID()
        {
            return _eSpellType.ToString();
        }

        public override void ShowTooltip()
        {
            _signalBus.Fire(new ShowTooltipSignal
            {
                SignalTooltipPosition = GetTooltipPosition(),
                SignalTooltipId = GetTooltipID()
            });
        }

        /// <summary>
        /// Uses the button's world position as the tooltip anchor.
        /// </summary>
        public override Vector3 GetTooltipPosition()
        {
            return _rectTransform.position;
        }
        #endregion
    }
}
