/*
 * PlayMaker state action that waits until the spell bar button for TargetSpell reports that it is
 * available. It then opens the tutorial window once, in the Bonus state with a right arrow at that
 * button, passing Finish as the callback. SetOption must supply the window manager at index 0 and
 * the spell bar at index 9.
 */
using System;
using Game.FSMCustom.Interfaces;
using Game.Managers.SpellManager;
using Game.UI.SpellBar;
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
    public class TutorialSpellFSMProvider : FsmStateAction, ITutorialProvider
    {
        public ESpellType TargetSpell = ESpellType.BonusResources;
        public FsmString FSMMessage = new FsmString();
        private EState Enum = EState.Bonus;
        private EArrowType Arrow = EArrowType.Right;
        
        private WindowManager _windowManager;
        private UISpellBar _spellBar;
        private UISpellButton _button;

        void Open()
        {
            Action action = Finish;
            _windowManager?.Show<TutorialWindow>(FSMMessage.Value, Enum, _button.gameObject, Arrow,  action);
            // Clearing the button stops the polling in OnUpdate, so the window opens once per
            // entry; if the spell bar returns no button, nothing is shown.
            _button = null;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            _button = _spellBar.GetSpellButton(TargetSpell);
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            if (_button != null)
            {
                if (_button.IsAviability())
                {
                    Open();
                }
            }
        }

        public void SetOption(params object[] args)
        {
            _windowManager = (WindowManager) args[0];
            _spellBar = (UISpellBar)args[9];
        }
    }
}
