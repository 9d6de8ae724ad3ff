/*
 * PlayMaker state action that, for the Resource state and a map target, reveals the resource
 * display slot of the target's first required resource and points the tutorial window at both. It
 * hides the slot again when the window runs its callback. SetOption must supply the window manager
 * at index 0 and the resource display at index 2. Any other state or a missing target shows
 * nothing.
 */
using System;
using Game.Entities;
using Game.FSMCustom.Interfaces;
using Game.Managers.TaskManager;
using Game.UI.ResourceDisplay;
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
        public class TutorialHintAndResourceFSMProvider : FsmStateAction, ITutorialProvider
        {
            public FsmGameObject TargetGameObject = new FsmGameObject();
            public EState Enum = EState.Resource;
            public FsmString FSMMessage = new FsmString();
            public EArrowType Arrow = EArrowType.Empty;
            
            private WindowManager _windowManager;
            private UIResourceDisplay _uiResourceDisplay;
    
            public override void Reset()
            {
                TargetGameObject.Value = null;
            }
    
            public override void OnEnter()
            {
                Action action = Finish;
                base.OnEnter();
                if (TargetGameObject.Value != null && Enum == EState.Resource)
                {
                    if (TargetGameObject.Value.GetComponent<MapEntity>() != null)
                    {
                        ITaskTarget taskTarget = TargetGameObject.Value.GetComponent<ITaskTarget>();
                        // Only the first required stack is used, so the target must carry an
                        // ITaskTarget with at least one required resource.
                        UIResourceDisplaySlot uiResourceDisplaySlot = _uiResourceDisplay.GetResourceIcon(taskTarget.GetRequireResourceStack()[0].ResourceType);
                        uiResourceDisplaySlot.VisibleSlot();
                        // Chains the slot hide after Finish in one delegate, so both run when the
                        // window invokes the callback.
                        action += uiResourceDisplaySlot.UnvisibleSlot;
                        _windowManager?.Show<TutorialWindow>(FSMMessage.Value, Enum, TargetGameObject.Value, Arrow, action,  uiResourceDisplaySlot.transform.position);
                    }
                }
            }
    
            public void SetOption(params object[] args)
            {
                _windowManager = (WindowManager) args[0];
                _uiResourceDisplay = (UIResourceDisplay)args[2];
            }
        }
}
