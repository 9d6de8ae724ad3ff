/*
 * PlayMaker state action that opens the tutorial window with a message, state and arrow, handing
 * the state's Finish to the window as its callback. SetOption must be called first with the window
 * manager at index 0 and the save manager at index 11. When flagged, the message gets a suffix on
 * Relax difficulty. With a target that lacks a MapEntity, or with no target and a state other than
 * Bonus, TimeBar or BonusEmptyClick, no window is shown and Finish is not called here.
 */
using System;
using Game.Entities;
using Game.FSMCustom.Interfaces;
using Game.Managers.SaveManager.Interfaces;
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
    public class TutorialFSMProvider : FsmStateAction, ITutorialProvider
    {
        public FsmGameObject TargetGameObject = new FsmGameObject();
        public EState Enum = EState.AnyClick;
        public FsmString FSMMessage = new FsmString();
        public EArrowType Arrow = EArrowType.Empty;
        public bool HaveEasyDiffcultyText;

        private WindowManager _windowManager;
        private ISaveManager _saveManager;

        public override void Reset()
        {
            TargetGameObject.Value = null;
        }

        public override void OnEnter()
        {
            // Finish is not called directly; it is handed to the window as its completion
            // callback.
            Action action = Finish;
            string message = FSMMessage.Value;
            base.OnEnter();

            if (HaveEasyDiffcultyText && _saveManager.GetActiveStorage().GetGameDifficulty() == Managers.GameManager.EGameDifficulty.Relax)
            {
                // Appends the suffix to the message value, e.g. "Intro" becomes "IntroEasy".
                message += "Easy";
            }

            if (TargetGameObject.Value != null)
            {
                if (TargetGameObject.Value.GetComponent<MapEntity>() != null)
                {
                    _windowManager?.Show<TutorialWindow>(message, Enum, TargetGameObject.Value, Arrow, action);
                }
            }
            else if (Enum.Equals(EState.Bonus) || Enum.Equals(EState.TimeBar) || Enum.Equals(EState.BonusEmptyClick))
            {
                _windowManager?.Show<TutorialWindow>(message, Enum, null, Arrow, action);
            }
        }

        public void SetOption(params object[] args)
        {
            _windowManager = (WindowManager) args[0];
            _saveManager = (ISaveManager) args[11];
        }
    }
}
