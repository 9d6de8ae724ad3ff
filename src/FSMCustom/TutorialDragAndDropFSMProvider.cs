/*
 * Shows a drag-and-drop tutorial window that links the droppable worker to a drop target. The
 * state keeps running until the window invokes Finish. The window and worker managers come from
 * SetOption argument indices 0 and 4.
 */
using Game.Entities;
using Game.Entities.Enums;
using Game.FSMCustom.Interfaces;
using Game.Managers.WorkerManager;
using Game.UI.Windows;
using Game.UI.Windows.TutorialWindow;
using HutongGames.PlayMaker;
using UnityEngine;
using static Game.UI.Windows.TutorialWindow.TutorialWindow;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace Game.FSMCustom
{
    [Tooltip("Custom actions"), UIHint(UIHint.Variable)]
    public class TutorialDragAndDropFSMProvider : FsmStateAction, ITutorialProvider
    {
        private WindowManager _windowManager;
        
        private WorkerManager _workerManager;
        public FsmGameObject DropTargetGameObject = new FsmGameObject();
        public FsmString FSMMessage = new FsmString();

        /// <summary>
        /// Clears the drop target whenever PlayMaker resets this action.
        /// </summary>
        public override void Reset()
        {
            DropTargetGameObject.Value = null;
        }
        
        public override void OnEnter()
        {
            // Finish is captured as a delegate here and handed to the window as its completion
            // callback.
            System.Action cachedFinish = Finish;
            
            base.OnEnter();
            // If the target is missing or has no MapEntity, no window opens and the action does
            // not finish by itself.
            if (DropTargetGameObject.Value != null && DropTargetGameObject.Value.GetComponent<MapEntity>() != null)
            {
                // The droppable worker's GameObject is what the window drags from, and both arrows
                // use the down-right direction.
                var worker = _workerManager.GetWorker(EWorkerType.DroppableWorker).GetGameObject();

                _windowManager?.Show<TutorialWindow>(FSMMessage.Value, EState.DragAndDrop,
                    DropTargetGameObject.Value, ArrowTutorial.EArrowType.DownRight, cachedFinish, worker, ArrowTutorial.EArrowType.DownRight);
            }
        }
        public void SetOption(params object[] args)
        {
            _windowManager = (WindowManager)args[0];
            _workerManager = (WorkerManager)args[4];
        }
    }
}
