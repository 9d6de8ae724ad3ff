/*
 * PlayMaker state action that opens the tutorial window in the TargetClick state on the worker of
 * the configured type, looked up from the worker manager on enter. SetOption must supply the
 * window manager at index 0 and the worker manager at index 4. Finish is the window callback.
 */
using System;
using Game.Entities.Enums;
using Game.FSMCustom.Interfaces;
using Game.Managers.WorkerManager;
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
    public class TutorialWorkerFSMProvider : FsmStateAction, ITutorialProvider
    {
        public EWorkerType WorkerType;
        public FsmString FSMMessage = new FsmString();
        public EArrowType Arrow;

        private WindowManager _windowManager;
        private WorkerManager _workerManager;
        
        public override void OnEnter()
        {
            Action action = Finish;
            base.OnEnter();
            Debug.Log(_workerManager.GetWorker(WorkerType));
            // The worker is looked up again here, and the lookup must return a worker so that its
            // game object can be taken.
            _windowManager?.Show<TutorialWindow>(FSMMessage.Value, EState.TargetClick, _workerManager.GetWorker(WorkerType).GetGameObject(), Arrow,  action);
        }
        
        public void SetOption(params object[] args)
        {
            _windowManager = (WindowManager) args[0];
            _workerManager = (WorkerManager) args[4];
        }
    }
}
