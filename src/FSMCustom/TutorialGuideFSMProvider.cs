/*
 * PlayMaker state action that points the tutorial either at the arrow animation object (ShowArrow)
 * or at the level rec button, both found in the scene by type. Setup runs on Reset and OnEnter and
 * chooses the state, arrow and target. OnUpdate opens the window and clears the target so later
 * frames do not reopen it. With ShowArrow and LockGuideButton the button is made non-interactable
 * until OnExit restores it. SetOption must supply the window manager at index 0.
 */
using System;
using Game.FSMCustom.Interfaces;
using Game.UI.Windows;
using Game.UI.Windows.TutorialWindow;
using HutongGames.PlayMaker;
using UnityEngine;
using static Game.UI.Windows.TutorialWindow.ArrowTutorial;
using static Game.UI.Windows.TutorialWindow.TutorialWindow;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace Game.FSMCustom
{
    [Tooltip("Custom actions")] 
    [UIHint(UIHint.Variable)]
    public class TutorialGuideFSMProvider : FsmStateAction, ITutorialProvider
    {
        public FsmString FSMMessage = new FsmString();
        private EState Enum = EState.EmptyClick;
        private EArrowType Arrow = EArrowType.Empty;
        public bool ShowArrow;
        
        private WindowManager _windowManager;
        private RecArrowAnimation _arrow;
        private LevelRecButton _button;
        private GameObject _targetGameObject;
        public bool LockGuideButton;

        void Open()
        {
            Action action = Finish;
            _windowManager?.Show<TutorialWindow>(FSMMessage.Value, Enum, _targetGameObject, Arrow,  action);
            _targetGameObject = null;
        }
        
        public override void Reset()
        {
            Setup();
        }
        
        public override void OnExit()
        {
            if (_button != null)
            {
                // Restores the button that Setup may have locked, whether or not the window was
                // opened.
                _button.GetButton().interactable = true;
            }
        }
        
        void Setup()
        {
            // ShowArrow picks TargetClick on the arrow object with no window arrow; otherwise
            // GuideClick with an up-right arrow on the button.
            Enum = ShowArrow ? EState.TargetClick : EState.GuideClick;
            _button = UnityEngine.Object.FindObjectOfType<LevelRecButton>();
            _arrow = UnityEngine.Object.FindObjectOfType<RecArrowAnimation>();
            if (ShowArrow)
            {
                Arrow = EArrowType.Empty;
                if (_arrow != null)
                {
                    // If the arrow object is missing, the target keeps whatever value it already
                    // had.
                    _targetGameObject = _arrow.gameObject;
                }
                if (_button != null)
                {
                    _button.GetButton().interactable = !LockGuideButton;
                }
            }
            else
            {
                Arrow = EArrowType.UpRight;
                if (_button != null)
                {
                    _targetGameObject = _button.gameObject;
                }
            }
        }
        
        public override void OnEnter()
        {
            base.OnEnter();
            Setup();
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            if (_targetGameObject != null)
            {
                Open();
            }
        }

        public void SetOption(params object[] args)
        {
            _windowManager = (WindowManager) args[0];
        }
    }
}
