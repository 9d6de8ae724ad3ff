/*
 * Shows a pooled floating hint whose look is chosen by a flags value that joins a hint kind with a
 * placement direction. Construct asks the icon locator for one sprite per kind and direction and
 * files each one in a table keyed by flags as its callback arrives. When the pool spawns a hint,
 * Reinitialize places it at the provider's Up point and sets its type, which picks a bordered
 * background or a plain icon from that table. FitToScreen then moves it and adds a direction flag
 * if its corners cross the screen margins. Rows come from a second pool and go back on clear or
 * despawn.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Game.Managers.CameraManager;
using Game.UI.Hint.Interfaces;
using Game.UI.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Hint
{
    public class UIHint : MonoBehaviour
    {
        /// <summary>
        /// The low twelve bits name the content of the hint and the top four bits name a direction.
        /// They are ORed together, for example ErrorNoPath | Down, and the result is used both as a
        /// sprite-table key and as the current type.
        /// </summary>
        [Flags]
        public enum UIHintType
        {
            Give = 1 << 0,
            Require = 1 << 1,
            ErrorNoFreeWorkers = 1 << 2,
            ErrorNoFreeWorkersDouble = 1 << 3,
            ErrorNoFreeDinosaurs = 1 << 4,
            ErrorNoFreeMainHero = 1 << 5,
            ErrorNoWorkers = 1 << 6,
            ErrorNoPath = 1 << 7,
            ErrorNoPathHome = 1 << 8,
            ErrorNoResources = 1 << 9,
            ErrorNeedFood = 1 << 10,
            NeedWater = 1 << 11,

            Down = 1 << 12,
            Up = 1 << 13,
            Left = 1 << 14,
            Right = 1 << 15
        }

        /// <summary>
        /// Zenject pool that passes the provider and type into each reused hint on spawn and resets
        /// the hint on despawn. The hint's own Reinitialize runs after the base step.
        /// </summary>
        public class Pool : MonoMemoryPool<IHintProvider, UIHintType, UIHint>
        {
            protected override void Reinitialize(IHintProvider p, UIHintType type, UIHint item)
            {
                base.Reinitialize(p, type, item);
                item.Reinitialize(p, type);
            }

            protected override void OnDespawned(UIHint item)
            {
                // The base despawn runs first, then Despawned returns the rows and restores pivot,
                // scale, position and alpha, so the next spawn starts from the prefab's layout.
                base.OnDespawned(item);
                item.Despawned();
            }
        }

        /// <summary>
        /// Rows spawned by AddRow, kept here so ClearRows can hand every one of them back to
        /// _hintRowPool.
        /// </summary>
        private readonly List<UIHintRow> _hintRows = new List<UIHintRow>();

        /// <summary>
        /// Sprite table keyed by a hint kind ORed with a direction flag. The Up sprites are stored
        /// under the bare kind, so a type with no direction flag selects them.
        /// </summary>
        private readonly Dictionary<UIHintType, Sprite> _sprites =
            new Dictionary<UIHintType, Sprite>();

        private Image _background;
        private Image _bodyImage;
        private CanvasGroup _canvasGroup;
        /// <summary>
        /// Current kind plus any direction flags that FitToScreen has added; it is the key SetIcon
        /// and SetBackground look up.
        /// </summary>
        private UIHintType _hintType = UIHintType.Give;
        private IHintProvider _currentHintProvider;
        private UIHintRow.Pool _hintRowPool;
        /// <summary>
        /// Pivot of the prefab, captured in Construct and put back in Despawned, because SetIcon
        /// and SetBackground overwrite the pivot with each sprite's own pivot.
        /// </summary>
        private Vector2 _initPivot;
        private InterfaceCamera _interfaceCamera;
        private RectTransform _rectTransform;

        private Sequence _sequence;
        private IUIIconLocator _uiIconLocator;
        private VerticalLayoutGroup _vlg;
        /// <summary>
        /// Public delegate field. Any handlers added to it before a fade-out runs are joined with
        /// that call's callback, and the field is then emptied.
        /// </summary>
        public TweenCallback OnFadeOutCallback;

        [Inject]
        public void Construct([Inject(Id = "Body")] Image bodyImage,
            [Inject(Id = "Background")]
            Image background,
            UIHintRow.Pool hintRowPool,
            CanvasGroup canvasGroup,
            RectTransform rectTransform,
            InterfaceCamera interfaceCamera,
            IUIIconLocator uiIconLocator)
        {
            _interfaceCamera = interfaceCamera;
            _canvasGroup = canvasGroup;
            _hintRowPool = hintRowPool;
            _rectTransform = rectTransform;
            _uiIconLocator = uiIconLocator;
            _bodyImage = bodyImage;
            _background = background;
            _initPivot = _rectTransform.pivot;
            _vlg = GetComponent<VerticalLayoutGroup>();
            // The sprite requests are asynchronous, and each callback fills the table when it
            // arrives. Until a key is present, SetIcon and SetBackground return without changing
            // the visuals.
            _uiIconLocator.GetHintIconAsync(UIHintType.ErrorNoResources | UIHintType.Up, sprite =>
            {
                _sprites.Add(UIHintType.ErrorNoResources, sprite);
            });
            // ErrorNoWorkers has no request of its own; it shares the ErrorNoFreeWorkers sprite,
            // and the Down, Left and Right blocks below alias it the same way.
            _uiIconLocator.GetHintIconAsync(UIHintType.ErrorNoFreeWorkers | UIHintType.Up, sprite =>
            {
                _sprites.Add(UIHintType.ErrorNoFreeWorkers, sprite);
                _sprites.Add(UIHintType.ErrorNoWorkers, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.ErrorNoFreeWorkersDouble | UIHintType.Up, sprite =>
            {
                _sprites.Add(UIHintType.ErrorNoFreeWorkersDouble, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.ErrorNoFreeDinosaurs | UIHintType.Up, sprite =>
            {
                _sprites.Add(UIHintType.ErrorNoFreeDinosaurs, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.ErrorNoFreeMainHero | UIHintType.Up, sprite =>
            {
                _sprites.Add(UIHintType.ErrorNoFreeMainHero, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.ErrorNoPath | UIHintType.Up, sprite =>
            {
                _sprites.Add(UIHintType.ErrorNoPath, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.ErrorNoPathHome | UIHintType.Up, sprite =>
            {
                _sprites.Add(UIHintType.ErrorNoPathHome, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.Give | UIHintType.Up, sprite =>
            {
                _sprites.Add(UIHintType.Give, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.Require | UIHintType.Up, sprite =>
            {
                _sprites.Add(UIHintType.Require, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.ErrorNeedFood | UIHintType.Up, sprite =>
            {
                _sprites.Add(UIHintType.ErrorNeedFood, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.NeedWater | UIHintType.Up, sprite =>
            {
                _sprites.Add(UIHintType.NeedWater, sprite);
            });
            // Down sprites are keyed with the Down flag, which FitToScreen adds when the hint
            // crosses the top margin.
            _uiIconLocator.GetHintIconAsync(UIHintType.ErrorNoResources | UIHintType.Down, sprite =>
            {
                _sprites.Add(UIHintType.ErrorNoResources | UIHintType.Down, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.ErrorNoFreeWorkers | UIHintType.Down, sprite =>
            {
                _sprites.Add(UIHintType.ErrorNoFreeWorkers | UIHintType.Down, sprite);
                _sprites.Add(UIHintType.ErrorNoWorkers | UIHintType.Down, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.ErrorNoFreeWorkersDouble | UIHintType.Down, sprite =>
            {
                _sprites.Add(UIHintType.ErrorNoFreeWorkersDouble | UIHintType.Down, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.ErrorNoFreeDinosaurs | UIHintType.Down, sprite =>
            {
                _sprites.Add(UIHintType.ErrorNoFreeDinosaurs | UIHintType.Down, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.ErrorNoFreeMainHero | UIHintType.Down, sprite =>
            {
                _sprites.Add(UIHintType.ErrorNoFreeMainHero | UIHintType.Down, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.ErrorNoPath | UIHintType.Down, sprite =>
            {
                _sprites.Add(UIHintType.ErrorNoPath | UIHintType.Down, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.ErrorNoPathHome | UIHintType.Down, sprite =>
            {
                _sprites.Add(UIHintType.ErrorNoPathHome | UIHintType.Down, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.Give | UIHintType.Down, sprite =>
            {
                _sprites.Add(UIHintType.Give | UIHintType.Down, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.Require | UIHintType.Down, sprite =>
            {
                _sprites.Add(UIHintType.Require | UIHintType.Down, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.ErrorNeedFood | UIHintType.Down, sprite =>
            {
                _sprites.Add(UIHintType.ErrorNeedFood | UIHintType.Down, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.NeedWater | UIHintType.Down, sprite =>
            {
                _sprites.Add(UIHintType.NeedWater | UIHintType.Down, sprite);
            });
            // Each Left sprite is also stored under kind | Down | Left. A hint first flipped Down
            // and then Left still finds a sprite, and that sprite is the Left one.
            _uiIconLocator.GetHintIconAsync(UIHintType.ErrorNoResources | UIHintType.Left, sprite =>
            {
                _sprites.Add(UIHintType.ErrorNoResources | UIHintType.Left, sprite);
                _sprites.Add(UIHintType.ErrorNoResources | UIHintType.Down | UIHintType.Left, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.ErrorNoFreeWorkers | UIHintType.Left, sprite =>
            {
                _sprites.Add(UIHintType.ErrorNoFreeWorkers | UIHintType.Left, sprite);
                _sprites.Add(UIHintType.ErrorNoWorkers | UIHintType.Left, sprite);
                _sprites.Add(UIHintType.ErrorNoFreeWorkers | UIHintType.Down | UIHintType.Left, sprite);
                _sprites.Add(UIHintType.ErrorNoWorkers | UIHintType.Down | UIHintType.Left, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.ErrorNoFreeWorkersDouble | UIHintType.Left, sprite =>
            {
                _sprites.Add(UIHintType.ErrorNoFreeWorkersDouble | UIHintType.Left, sprite);
                _sprites.Add(UIHintType.ErrorNoFreeWorkersDouble | UIHintType.Down | UIHintType.Left, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.ErrorNoFreeDinosaurs | UIHintType.Left, sprite =>
            {
                _sprites.Add(UIHintType.ErrorNoFreeDinosaurs | UIHintType.Left, sprite);
                _sprites.Add(UIHintType.ErrorNoFreeDinosaurs | UIHintType.Down | UIHintType.Left, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.ErrorNoFreeMainHero | UIHintType.Left, sprite =>
            {
                _sprites.Add(UIHintType.ErrorNoFreeMainHero | UIHintType.Left, sprite);
                _sprites.Add(UIHintType.ErrorNoFreeMainHero | UIHintType.Down | UIHintType.Left, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.ErrorNoPath | UIHintType.Left, sprite =>
            {
                _sprites.Add(UIHintType.ErrorNoPath | UIHintType.Left, sprite);
                _sprites.Add(UIHintType.ErrorNoPath | UIHintType.Down | UIHintType.Left, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.ErrorNoPathHome | UIHintType.Left, sprite =>
            {
                _sprites.Add(UIHintType.ErrorNoPathHome | UIHintType.Left, sprite);
                _sprites.Add(UIHintType.ErrorNoPathHome | UIHintType.Down | UIHintType.Left, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.Give | UIHintType.Left, sprite =>
            {
                _sprites.Add(UIHintType.Give | UIHintType.Left, sprite);
                _sprites.Add(UIHintType.Give | UIHintType.Down | UIHintType.Left, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.Require | UIHintType.Left, sprite =>
            {
                _sprites.Add(UIHintType.Require | UIHintType.Left, sprite);
                _sprites.Add(UIHintType.Require | UIHintType.Down | UIHintType.Left, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.ErrorNeedFood | UIHintType.Left, sprite =>
            {
                _sprites.Add(UIHintType.ErrorNeedFood | UIHintType.Left, sprite);
                _sprites.Add(UIHintType.ErrorNeedFood | UIHintType.Down | UIHintType.Left, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.NeedWater | UIHintType.Left, sprite =>
            {
                _sprites.Add(UIHintType.NeedWater | UIHintType.Left, sprite);
                _sprites.Add(UIHintType.NeedWater | UIHintType.Down | UIHintType.Left, sprite);
            });
            // Right sprites are likewise stored under kind | Down | Right, so a hint flipped by
            // both the top test and the left-edge test in FitToScreen resolves to the Right
            // sprite.
            _uiIconLocator.GetHintIconAsync(UIHintType.ErrorNoResources | UIHintType.Right, sprite =>
            {
                _sprites.Add(UIHintType.ErrorNoResources | UIHintType.Right, sprite);
                _sprites.Add(UIHintType.ErrorNoResources | UIHintType.Down | UIHintType.Right, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.ErrorNoFreeWorkers | UIHintType.Right, sprite =>
            {
                _sprites.Add(UIHintType.ErrorNoFreeWorkers | UIHintType.Right, sprite);
                _sprites.Add(UIHintType.ErrorNoWorkers | UIHintType.Right, sprite);
                _sprites.Add(UIHintType.ErrorNoFreeWorkers | UIHintType.Down | UIHintType.Right, sprite);
                _sprites.Add(UIHintType.ErrorNoWorkers | UIHintType.Down | UIHintType.Right, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.ErrorNoFreeWorkersDouble | UIHintType.Right, sprite =>
            {
                _sprites.Add(UIHintType.ErrorNoFreeWorkersDouble | UIHintType.Right, sprite);
                _sprites.Add(UIHintType.ErrorNoFreeWorkersDouble | UIHintType.Down | UIHintType.Right, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.ErrorNoFreeDinosaurs | UIHintType.Right, sprite =>
            {
                _sprites.Add(UIHintType.ErrorNoFreeDinosaurs | UIHintType.Right, sprite);
                _sprites.Add(UIHintType.ErrorNoFreeDinosaurs | UIHintType.Down | UIHintType.Right, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.ErrorNoFreeMainHero | UIHintType.Right, sprite =>
            {
                _sprites.Add(UIHintType.ErrorNoFreeMainHero | UIHintType.Right, sprite);
                _sprites.Add(UIHintType.ErrorNoFreeMainHero | UIHintType.Down | UIHintType.Right, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.ErrorNoPath | UIHintType.Right, sprite =>
            {
                _sprites.Add(UIHintType.ErrorNoPath | UIHintType.Right, sprite);
                _sprites.Add(UIHintType.ErrorNoPath | UIHintType.Down | UIHintType.Right, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.ErrorNoPathHome | UIHintType.Right, sprite =>
            {
                _sprites.Add(UIHintType.ErrorNoPathHome | UIHintType.Right, sprite);
                _sprites.Add(UIHintType.ErrorNoPathHome | UIHintType.Down | UIHintType.Right, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.Give | UIHintType.Right, sprite =>
            {
                _sprites.Add(UIHintType.Give | UIHintType.Right, sprite);
                _sprites.Add(UIHintType.Give | UIHintType.Down | UIHintType.Right, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.Require | UIHintType.Right, sprite =>
            {
                _sprites.Add(UIHintType.Require | UIHintType.Right, sprite);
                _sprites.Add(UIHintType.Require | UIHintType.Down | UIHintType.Right, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.ErrorNeedFood | UIHintType.Right, sprite =>
            {
                _sprites.Add(UIHintType.ErrorNeedFood | UIHintType.Right, sprite);
                _sprites.Add(UIHintType.ErrorNeedFood | UIHintType.Down | UIHintType.Right, sprite);
            });
            _uiIconLocator.GetHintIconAsync(UIHintType.NeedWater | UIHintType.Right, sprite =>
            {
                _sprites.Add(UIHintType.NeedWater | UIHintType.Right, sprite);
                _sprites.Add(UIHintType.NeedWater | UIHintType.Down | UIHintType.Right, sprite);
            });
        }

        public void FadeIn(TweenCallback callback)
        {
            // Alpha is zeroed first so the fade always rises from invisible, not from the alpha
            // left by an earlier fade.
            _canvasGroup.alpha = 0;

            // Completes any fade still running on this CanvasGroup and fires its callbacks.
            // Without this, a fade-out that is still running could end after this fade-in.
            _canvasGroup
                .DOComplete(true);
            // The delay is 0.1 s plus one frame's deltaTime, followed by a 0.3 s rise to full
            // opacity.
            _canvasGroup.DOFade(1, 0.3f)
                .SetDelay(0.1f + Time.deltaTime)
                .OnComplete(callback);
        }

        public void FadeOut(TweenCallback callback)
        {
            // The callback is added to any handlers already on the public field. Because delegates
            // are immutable, the tween keeps the combined delegate even after the field is set to
            // null below.
            OnFadeOutCallback += callback;
            // Finishes any running fade with its callbacks first, so a pending fade-in's callback
            // fires before this fade-out starts.
            _canvasGroup
                .DOComplete(true);
            _canvasGroup.DOFade(0, 0.3f)
                .OnComplete(OnFadeOutCallback);
            OnFadeOutCallback = null;
        }

        public void FadeVeryFastOut(TweenCallback callback)
        {
            // Same steps as FadeOut but with zero duration, so the hint disappears at once while
            // the callback still goes through the tween.
            OnFadeOutCallback += callback;
            _canvasGroup
                .DOComplete(true);
            _canvasGroup.DOFade(0, 0f)
                .OnComplete(OnFadeOutCallback);
            OnFadeOutCallback = null;
        }

        public void FadeFastOut(TweenCallback callback)
        {
            // Same steps as FadeOut with a 0.05 s fade.
            OnFadeOutCallback += callback;
            _canvasGroup
                .DOComplete(true);
            _canvasGroup.DOFade(0, 0.05f)
                .OnComplete(OnFadeOutCallback);
            OnFadeOutCallback = null;
        }

        /// <summary>
        /// Hides the icon image and resets the hint to full scale; the background image is left as
        /// it was.
        /// </summary>
        public UIHint ClearIcon()
        {
            _bodyImage.enabled = false;
            return SetNormalHint();
        }

        /// <summary>
        /// Hides the background image and resets the hint to full scale; the icon image is left as
        /// it was.
        /// </summary>
        public UIHint ClearBackground()
        {
            _background.enabled = false;
            return SetNormalHint();
        }

        /// <summary>
        /// Uses the sprite for the current type as a background. The sprite's border widths become
        /// the layout padding, so rows sit inside the frame.
        /// </summary>
        public UIHint SetBackground()
        {
            // The sprite may not have loaded yet, or no sprite may exist for this combination of
            // flags. In that case the hint keeps its current image, padding and pivot.
            if (!_sprites.ContainsKey(_hintType))
            {
                return this;
            }

            _bodyImage.enabled = false;
            _background.enabled = true;
            _background.sprite = _sprites[_hintType];
            // Sprite.border is ordered left, bottom, right, top, which is why x, y, z and w map to
            // these four paddings. Fractional borders are truncated to whole pixels.
            _vlg.padding.left = (int) _background.sprite.border.x;
            _vlg.padding.bottom = (int) _background.sprite.border.y;
            _vlg.padding.right = (int) _background.sprite.border.z;
            _vlg.padding.top = (int) _background.sprite.border.w;
            // The world position is saved before the pivot changes. Setting it again afterwards
            // puts the new pivot on the same point, so the sprite's own pivot lands on the
            // provider's anchor.
            var temp = _rectTransform.position;
            // Sprite.pivot is in pixels inside the sprite rect, and dividing gives a normalized
            // pivot. For example, a 200×100 rect with a pivot of (100, 0) gives (0.5, 0), the
            // bottom centre.
            _rectTransform.pivot =
                new Vector2(_background.sprite.pivot.x / _background.sprite.rect.width,
                    _background.sprite.pivot.y / _background.sprite.rect.height);
            _rectTransform.ForceUpdateRectTransforms();
            _rectTransform.position = temp;

            return this;
        }

        public UIHint SetIcon()
        {
            if (!_sprites.ContainsKey(_hintType))
            {
                return this;
            }

            // Shows the current type's sprite as a bare icon. Padding is cleared because an icon
            // has no frame, and the pivot is set from the sprite as in SetBackground.
            _background.enabled = false;
            _bodyImage.enabled = true;
            _bodyImage.sprite = _sprites[_hintType];
            _vlg.padding.left = 0;
            _vlg.padding.bottom = 0;
            _vlg.padding.right = 0;
            _vlg.padding.top = 0;
            // Keeps the same world anchor across the pivot change, as SetBackground does.
            var temp = _rectTransform.position;
            _rectTransform.pivot =
                new Vector2(_bodyImage.sprite.pivot.x / _bodyImage.sprite.rect.width,
                    _bodyImage.sprite.pivot.y / _bodyImage.sprite.rect.height);
            _rectTransform.ForceUpdateRectTransforms();
            _rectTransform.position = temp;
            return this;
        }

        public UIHint SetSmallHint()
        {
            // Scales the CanvasGroup's transform, not this hint's RectTransform. SetIcon and
            // SetBackground do not reset it, so only SetNormalHint, ClearIcon or ClearBackground
            // restore full size.
            _canvasGroup.transform.localScale = Vector3.one * 0.5f;
            return this;
        }

        public UIHint SetNormalHint()
        {
            _canvasGroup.transform.localScale = Vector3.one;
            return this;
        }

        /// <summary>
        /// Only turns the background image on or off; its sprite, the padding and the pivot stay as
        /// they are.
        /// </summary>
        public UIHint SetBackground(bool flag)
        {
            _background.enabled = flag;
            return this;
        }

        /// <summary>
        /// Stores the full flags value, including direction bits, and at once selects the matching
        /// sprite and image mode through SetImage.
        /// </summary>
        public UIHint SetType(UIHintType hintType)
        {
            _hintType = hintType;
            return SetImage();
        }

        /// <summary>
        /// Tests the enum's ToString text. A combined value such as ErrorNoPath | Down formats as
        /// "ErrorNoPath, Down" and still matches, but NeedWater does not, so it never shakes.
        /// </summary>
        public UIHint SetErrorAnimation()
        {
            if (_hintType.ToString().Contains("Error"))
            {
                PlayErrorAnimation();
            }

            return this;
        }

        public UIHint SetPosition(Vector3 position)
        {
            transform.position = position;
            return this;
        }

        /// <summary>
        /// Picks the display mode from the kind bits. Mode 1 is a framed background, mode 2 a plain
        /// icon, and mode 0 a half-scale icon for every other value.
        /// </summary>
        public UIHint SetImage()
        {
            var setImageType = 0;

            // Checks run in order, so a value that carries both Give and an ErrorNoFreeWorkers bit
            // takes the background branch.
            if (_hintType.HasFlag(UIHintType.Give)
                || _hintType.HasFlag(UIHintType.Require)
                || _hintType.HasFlag(UIHintType.ErrorNoResources))
            {
                setImageType = 1;
            }
            else if (_hintType.HasFlag(UIHintType.ErrorNoFreeWorkers)
                     || _hintType.HasFlag(UIHintType.ErrorNoWorkers)
                     || _hintType.HasFlag(UIHintType.ErrorNoFreeWorkersDouble)
                     || _hintType.HasFlag(UIHintType.ErrorNoPath)
                     || _hintType.HasFlag(UIHintType.ErrorNoFreeDinosaurs)
                     || _hintType.HasFlag(UIHintType.ErrorNeedFood)
                     || _hintType.HasFlag(UIHintType.NeedWater)
                     || _hintType.HasFlag(UIHintType.ErrorNoFreeMainHero))
            {
                // ErrorNoPathHome is not listed in either check, so a value like ErrorNoPathHome |
                // Down stays at 0 and is shown as a small icon.
                setImageType = 2;
            }

            switch (setImageType)
            {
                case 1:
                    return SetBackground();
                case 2:
                    return SetIcon();
                case 0:
                    return SetIcon().SetSmallHint();
                default:
                    return SetBackground();
            }
        }

        public UIHint AddRow(UIRowDefinition rowDefinition)
        {
            // The definition goes into the first of the pool's four definition slots and the other
            // three are null. The second and later overloads fill slots two to four the same way,
            // and this hint's transform is passed along with each.
            _hintRows.Add(_hintRowPool.Spawn(transform, rowDefinition, null, null, null));
            return this;
        }

        public UIHint AddRow(UIRowDefinitionNegative rowDefinition)
        {
            _hintRows.Add(_hintRowPool.Spawn(transform, null, rowDefinition, null, null));
            return this;
        }

        public UIHint AddRow(UIRowDefinitionMixed rowDefinition)
        {
            _hintRows.Add(_hintRowPool.Spawn(transform, null, null, rowDefinition, null));
            return this;
        }

        public UIHint AddRow(UIRowDefinitionSlash rowDefinition)
        {
            _hintRows.Add(_hintRowPool.Spawn(transform, null, null, null, rowDefinition));
            return this;
        }

        /// <summary>
        /// The order of calls matters. The provider must be stored before FitToScreen, which asks
        /// it for other anchor points, and SetType must run first so the rect has its final padding
        /// and pivot when its corners are measured.
        /// </summary>
        public void Reinitialize(IHintProvider hintProvider, UIHintType type)
        {
            // Starts invisible; a later FadeIn call reveals it.
            _canvasGroup.alpha = 0;
            _currentHintProvider = hintProvider;
            ClearRows();
            SetPosition(_currentHintProvider.GetHintPosition(EHintPositionType.Up))
                .SetType(type)
                .FitToScreen();
        }

        public void ClearRows()
        {
            // Hands each row back to its pool and then empties the list, so the same row is never
            // despawned twice.
            foreach (var row in _hintRows)
            {
                _hintRowPool.Despawn(row);
            }

            _hintRows.Clear();
        }

        /// <summary>
        /// Resets the state that spawning and fitting change. This includes the pivot, which
        /// SetIcon and SetBackground replace, and the CanvasGroup scale, which SetSmallHint can
        /// halve.
        /// </summary>
        public void Despawned()
        {
            ClearRows();
            _rectTransform.pivot = _initPivot;
            SetNormalHint();
            transform.position = Vector3.one;
            _canvasGroup.alpha = 0;
            _currentHintProvider = null;
        }

        public void PlayErrorAnimation()
        {
            // Any running transform tween is completed first, so a new shake starts from the
            // settled position and not from an offset left by an earlier shake.
            if (DOTween.IsTweening(transform))
            {
                transform.DOComplete(true);
            }

            // Shakes for 0.5 s with a strength of 5 units on each axis and a vibrato of 10.
            transform.DOShakePosition(0.5f, Vector3.one * 5f, 10);
        }

        /// <summary>
        /// Returns the current value, which may include Down, Left or Right flags added by
        /// FitToScreen.
        /// </summary>
        public UIHintType GetHintType()
        {
            return _hintType;
        }

        /// <summary>
        /// Only the top, left and right margins are tested; the bottom edge is not. For a 1920×1080
        /// screen the left margin is 240 px, the right margin is 0 and the top margin is 202.5 px,
        /// so the limits are x = 240 and y = 877.5 in screen space.
        /// </summary>
        public void FitToScreen()
        {
            var leftBorder = 0.125f * Screen.width;
            var rightBorder = 0 * Screen.width;
            var upBorder = 0.1875f * Screen.height;
            // Rebuilds the layout before measuring, so the corners reflect the padding and pivot
            // that SetType has just applied.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_rectTransform);
            var corners =
                new Vector3[4];
            // The corners are read once, so all three tests below measure the placement at the Up
            // point, even after an earlier test has moved the hint.
            _rectTransform.GetWorldCorners(corners);

            // Screen limits are turned into world space through the interface camera, so they can
            // be compared with the world corners.
            var camera = _interfaceCamera.GetView().GetUnityView();

            var bottomLeft = camera.ScreenToWorldPoint(new Vector3(leftBorder,
                0));
            var upRight = camera.ScreenToWorldPoint(new Vector3(Screen.width - rightBorder,
                Screen.height - upBorder));
            var delta = 0f;

            // Only the sign of delta decides anything. Any corner above the top limit flips the
            // hint to its Down sprite and moves it to the provider's Down anchor.
            for (int i = 0; i < corners.Length; i++)
            {
                var test = upRight.y;
                if (corners[i].y > test)
                {
                    var temp = corners[i].y - test;
                    if (temp > delta)
                    {
                        delta = temp;
                    }
                }
            }

            if (delta > 0)
            {
                // The Down flag is ORed into the current type, so any later Right or Left test
                // adds to it instead of replacing it.
                SetType(_hintType | UIHintType.Down)
                    .SetPosition(_currentHintProvider.GetHintPosition(EHintPositionType.Down));
            }

            delta = 0f;

            // A corner left of the left margin sends the hint to the provider's Right anchor. If
            // the Down test has also fired, the type becomes kind | Down | Right, and that key was
            // filled by the Right callback in Construct.
            for (int i = 0; i < corners.Length; i++)
            {
                if (corners[i].x < bottomLeft.x)
                {
                    var temp = -corners[i].x + bottomLeft.x;
                    if (temp > delta)
                    {
                        delta = temp;
                    }
                }
            }

            if (delta > 0)
            {
                SetType(_hintType | UIHintType.Right)
                    .SetPosition(_currentHintProvider.GetHintPosition(EHintPositionType.Right));
            }

            delta = 0f;

            // A corner past the right edge of the screen sends the hint to the Left anchor. When
            // more than one test fires, the position from the last one is used.
            for (int i = 0; i < corners.Length; i++)
            {
                if (corners[i].x > upRight.x)
                {
                    var temp = corners[i].x - upRight.x;
                    if (temp > delta)
                    {
                        delta = temp;
                    }
                }
            }

            if (delta > 0)
            {
                SetType(_hintType | UIHintType.Left)
                    .SetPosition(_currentHintProvider.GetHintPosition(EHintPositionType.Left));
            }
        }
    }
}
