/*
 * PlayMaker state action that shows the tutorial window on a map target and adds a second
 * down-right arrow at that target's icon in the goal display. SetOption must supply the window
 * manager at index 0 and the goal display at index 1, and Finish is passed to the window as its
 * callback. With no target it shows only for the Bonus, TimeBar and BonusEmptyClick states,
 * without the second arrow.
 */
using System;
using Game.Entities;
using Game.FSMCustom.Interfaces;
using Game.Managers.GoalManager.Interfaces;
using Game.UI.GoalDisplay;
using Game.UI.Windows;
using Game.UI.Windows.TutorialWindow;
using HutongGames.PlayMaker;
using UnityEngine;
using static Game.UI.Windows.TutorialWindow.TutorialWindow;
using static Game.UI.Windows.TutorialWindow.ArrowTutorial;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace Game.FSMCustom
{
    [Tooltip("Custom actions")] 
    [UIHint(UIHint.Variable)]
    public class TutorialGoalFSMProvider : FsmStateAction, ITutorialProvider
    {
        public FsmGameObject TargetGameObject = new FsmGameObject();
        public EState Enum = EState.AnyClick;
        public FsmString FSMMessage = new FsmString();
        public EArrowType Arrow = EArrowType.Empty;
        
        private WindowManager _windowManager;
        private UIGoalDisplay _uiGoalDisplay;

        public override void Reset()
        {
            TargetGameObject.Value = null;
        }

        public override void OnEnter()
        {
            Action action = Finish;
            base.OnEnter();
            if (TargetGameObject.Value != null)
            {
                if (TargetGameObject.Value.GetComponent<MapEntity>() != null)
                {
                    // The target must also carry an IGoalTarget, whose goal tag picks the icon
                    // position used for the second arrow.
                    IGoalTarget goalTarget = TargetGameObject.Value.GetComponent<IGoalTarget>();
                    Vector3 position = _uiGoalDisplay.GetGoalIconPosition(goalTarget.GetGoalTag());
                    // Zeroes the depth so only the icon's x and y are passed on.
                    position.z = 0;
                    _windowManager?.Show<TutorialWindow>(FSMMessage.Value, Enum, TargetGameObject.Value, Arrow, action, position, EArrowType.DownRight);
                }
            }
            else if (Enum.Equals(EState.Bonus) || Enum.Equals(EState.TimeBar) || Enum.Equals(EState.BonusEmptyClick))
            {
                _windowManager?.Show<TutorialWindow>(FSMMessage.Value, Enum, null, Arrow, action);
            }
        }

        public void SetOption(params object[] args)
        {
            _windowManager = (WindowManager) args[0];
            _uiGoalDisplay = (UIGoalDisplay)args[1];
        }
    }
}
