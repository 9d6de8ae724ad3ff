/*
 * PlayMaker state action that opens the tutorial window on a first map target with its own arrow,
 * and also passes a second object and arrow to the window. IsTargetClick selects TargetClick,
 * otherwise TargetClickEmptySpace. Finish is the window callback, and SetOption must supply the
 * window manager at index 0.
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
    public class TutorialTwoObjectFSMProvider : FsmStateAction, ITutorialProvider
    {
        public FsmGameObject FirstTargetGameObject = new FsmGameObject();
        public FsmGameObject SecondTargetGameObject = new FsmGameObject();
        public FsmString FSMMessage = new FsmString();
        public bool IsTargetClick = true;
        public EArrowType FirstArrow;
        public EArrowType SecondArrow;
        
        private WindowManager _windowManager;

        public override void Reset()
        {
            // Only the first target is cleared; the second keeps its value.
            FirstTargetGameObject.Value = null;
        }
        
        public override void OnEnter()
        {
            Action _action = Finish;
            base.OnEnter();
        
            if(FirstTargetGameObject.Value!= null)
            {
                // Only the first target is checked. The second may be null and is passed as it is,
                // and a first target without a MapEntity shows nothing.
                if (FirstTargetGameObject.Value.GetComponent<MapEntity>() != null)
                {
                    _windowManager?.Show<TutorialWindow>(FSMMessage.Value, IsTargetClick ? EState.TargetClick : EState.TargetClickEmptySpace, FirstTargetGameObject.Value, FirstArrow,  _action, SecondTargetGameObject.Value, SecondArrow);
                }
            }
        }
        
        public void SetOption(params object[] args)
        {
            _windowManager = (WindowManager) args[0];
        }
    }
}
