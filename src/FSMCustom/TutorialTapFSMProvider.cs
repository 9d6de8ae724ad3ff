/*
 * PlayMaker state action that waits for a ResourceTap to be created and, 0.4 seconds later, opens
 * the tutorial window on it in the TargetClick state with a down-right arrow. SetOption subscribes
 * to interactable creation signals, so it must be given the window manager at index 0 and the
 * signal bus at index 3. Finish is captured on enter and passed to the window as the callback.
 */
using System;
using Game.FSMCustom.Interfaces;
using Game.UI.Windows;
using Game.UI.Windows.TutorialWindow;
using HutongGames.PlayMaker;
using UnityEngine;
using Zenject;
using static Game.UI.Windows.TutorialWindow.TutorialWindow;
using static Game.UI.Windows.TutorialWindow.ArrowTutorial;
using Game.Managers.InteractableManager.Signals;
using Game.Entities.Interactable;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace Game.FSMCustom
{
    [Tooltip("Custom actions")] 
    [UIHint(UIHint.Variable)]
    public class TutorialTapFSMProvider : FsmStateAction, ITutorialProvider
    {
        public FsmString FSMMessage = new FsmString();

        private GameObject _targetGameObject;
        private Action _finish;
        private SignalBus _signalBus;
        private WindowManager _windowManager;

        /// <summary>
        /// Negative until a tap arrives, then counts down by frame time before the window opens.
        /// </summary>
        private float _time = -1f;

        public override void OnUpdate()
        {
            base.OnUpdate();
            if (_targetGameObject == null)
            {
                return;
            }
            if (_time > 0)
            {
                _time -= Time.deltaTime;
                return;
            }
            _windowManager?.Show<TutorialWindow>(FSMMessage.Value,  EState.TargetClick, _targetGameObject, EArrowType.DownRight,  _finish);
            _targetGameObject = null;
        }

        public override void OnEnter()
        {
            _finish = Finish;
            base.OnEnter();
        }

        public void SetOption(params object[] args)
        {
            _windowManager = (WindowManager) args[0];
            _signalBus = (SignalBus) args[3];
            _signalBus.Subscribe<InteractableCreatedSignal>(OnInteractableCreated);
        }

        void OnInteractableCreated(InteractableCreatedSignal signal)
        {
            if (signal.InteractableTarget is ResourceTap)
            {
                _targetGameObject = signal.InteractableTarget.GetGameObject();
                _time = 0.4f;
                // Only the first ResourceTap is used; after this, creation signals are no longer
                // received.
                _signalBus.Unsubscribe<InteractableCreatedSignal>(OnInteractableCreated);
            }
        }
    }
}
