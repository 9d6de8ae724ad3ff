/*
 * PlayMaker state action that opens the tutorial window on a first map target plus a second
 * position taken from another object, both with down-right arrows, using the configured state.
 * Both targets must be set and the first must have a MapEntity, otherwise nothing is shown.
 * SetOption must supply the window manager at index 0, and Finish is passed as the window
 * callback.
 */
using System;
using Game.Entities;
using Game.FSMCustom.Interfaces;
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
    public class TutorialTwoTargetFSMProvider : FsmStateAction, ITutorialProvider
    {
        public FsmGameObject OneTargetGameObject = new FsmGameObject();
        public FsmGameObject TwoTargetGameObject = new FsmGameObject();
        public EState Enum = EState.AnyClick;
        public FsmString FSMMessage = new FsmString();
        
        private WindowManager _windowManager;

        public override void Reset()
        {
            OneTargetGameObject.Value = null;
            TwoTargetGameObject.Value = null;
        }
        
        public override void OnEnter()
        {
            Action action = Finish;
            base.OnEnter();
            if(OneTargetGameObject.Value!= null && TwoTargetGameObject.Value!=null)
            {
                if (OneTargetGameObject.Value.GetComponent<MapEntity>() != null)
                {
                    // Only the second object's position at entry is passed, not the object itself.
                    Vector3 pos = TwoTargetGameObject.Value.transform.position;
                    _windowManager?.Show<TutorialWindow>(FSMMessage.Value, Enum, OneTargetGameObject.Value, EArrowType.DownRight,  action, pos, EArrowType.DownRight);
                }
            }
        }

        public void SetOption(params object[] args)
        {
            _windowManager = (WindowManager) args[0];
        }
    }
}
