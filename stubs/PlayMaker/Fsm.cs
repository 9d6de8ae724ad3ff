// Stand-in for HutongGames.PlayMaker.Fsm/FsmState/FsmTransition/FsmEvent (PlayMaker): a small state machine host.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public class FsmEvent
    {
        public const string FinishedName = "FINISHED";

        public static readonly FsmEvent Finished = new FsmEvent(FinishedName);

        public string name;

        public FsmEvent(string name)
        {
            this.name = name;
        }

        public string Name => name;

        public override string ToString()
        {
            return name;
        }
    }

    /// <summary>On <see cref="eventName"/> the FSM goes to the state named <see cref="ToState"/>.</summary>
    [Serializable]
    public class FsmTransition
    {
        public string eventName;
        public string toState;

        public FsmTransition()
        {
        }

        public FsmTransition(string eventName, string toState)
        {
            this.eventName = eventName;
            this.toState = toState;
        }

        public string ToState => toState;
    }

    /// <summary>
    /// A named state: its actions are entered in order, updated every frame until they finish,
    /// and when all have finished the state sends FINISHED (at the end of its enter or of an
    /// update, so an action finished from a callback moves the FSM on at its next update).
    /// </summary>
    [Serializable]
    public class FsmState
    {
        public string name;
        public FsmStateAction[] actions = new FsmStateAction[0];
        public FsmTransition[] transitions = new FsmTransition[0];

        [NonSerialized] private Fsm _fsm;

        public FsmState()
        {
        }

        public FsmState(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get => name;
            set => name = value;
        }

        public Fsm Fsm => _fsm;

        public FsmStateAction[] Actions
        {
            get => actions;
            set => actions = value ?? new FsmStateAction[0];
        }

        /// <summary>Stand-in building call: adds actions at the end of the list.</summary>
        public FsmState AddAction(params FsmStateAction[] newActions)
        {
            var list = new List<FsmStateAction>(actions ?? new FsmStateAction[0]);
            list.AddRange(newActions);
            actions = list.ToArray();
            if (_fsm != null)
                Init(_fsm);
            return this;
        }

        /// <summary>Stand-in building call: on <paramref name="eventName"/> go to <paramref name="toState"/>.</summary>
        public FsmState AddTransition(string eventName, string toState)
        {
            var list = new List<FsmTransition>(transitions ?? new FsmTransition[0]) {new FsmTransition(eventName, toState)};
            transitions = list.ToArray();
            return this;
        }

        internal void Init(Fsm fsm)
        {
            _fsm = fsm;
            if (actions == null)
                actions = new FsmStateAction[0];
            if (transitions == null)
                transitions = new FsmTransition[0];
            foreach (var action in actions)
                action?.Init(this);
        }

        internal FsmTransition FindTransition(string eventName)
        {
            foreach (var t in transitions)
            {
                if (t != null && t.eventName == eventName)
                    return t;
            }

            return null;
        }

        internal void OnEnter(int version)
        {
            foreach (var action in actions)
            {
                if (action == null)
                    continue;
                action.Finished = false;
                action.Entered = true;
            }

            foreach (var action in actions)
            {
                if (action == null || !action.Enabled)
                    continue;
                action.OnEnter();
                if (_fsm.Version != version)
                    return;
            }

            CheckFinished(version);
        }

        internal void OnUpdate(int version)
        {
            foreach (var action in actions)
            {
                if (action == null || !action.Enabled || action.Finished || !action.Entered)
                    continue;
                action.OnUpdate();
                if (_fsm.Version != version)
                    return;
            }

            CheckFinished(version);
        }

        internal void OnExit()
        {
            foreach (var action in actions)
            {
                if (action == null || !action.Entered)
                    continue;
                action.Entered = false;
                if (action.Enabled)
                    action.OnExit();
            }
        }

        private void CheckFinished(int version)
        {
            if (_fsm.Version != version || _fsm.ActiveState != this)
                return;
            foreach (var action in actions)
            {
                if (action != null && action.Enabled && !action.Finished)
                    return;
            }

            _fsm.Event(FsmEvent.Finished);
        }
    }

    /// <summary>
    /// The state machine. <see cref="Start"/> enters <see cref="startState"/> (the first state when
    /// unset); <see cref="Event(string)"/> leaves the active state and enters the target of its
    /// transition for that event; <see cref="Update"/> updates the active state's actions.
    /// </summary>
    [Serializable]
    public class Fsm
    {
        public string name = "FSM";
        public string startState;
        public FsmState[] states = new FsmState[0];

        [NonSerialized] private MonoBehaviour _owner;
        [NonSerialized] private FsmState _activeState;
        [NonSerialized] private bool _started;
        [NonSerialized] private bool _exiting;
        [NonSerialized] internal int Version;

        public FsmState[] States
        {
            get => states;
            set
            {
                states = value ?? new FsmState[0];
                InitStates();
            }
        }

        public MonoBehaviour Owner
        {
            get => _owner;
            set => _owner = value;
        }

        public FsmState ActiveState => _activeState;

        public string ActiveStateName => _activeState?.Name;

        /// <summary>Stand-in building call: adds a state with its actions (the first state added is the start state).</summary>
        public FsmState AddState(string stateName, params FsmStateAction[] stateActions)
        {
            var state = new FsmState(stateName);
            var list = new List<FsmState>(states ?? new FsmState[0]) {state};
            states = list.ToArray();
            state.Init(this);
            if (stateActions.Length > 0)
                state.AddAction(stateActions);
            if (string.IsNullOrEmpty(startState))
                startState = stateName;
            return state;
        }

        public FsmState GetState(string stateName)
        {
            foreach (var state in states ?? new FsmState[0])
            {
                if (state != null && state.Name == stateName)
                    return state;
            }

            return null;
        }

        /// <summary>Enters the start state once; later calls do nothing.</summary>
        public void Start()
        {
            if (_started)
                return;
            _started = true;
            InitStates();
            var first = GetState(startState);
            if (first == null && states != null && states.Length > 0)
                first = states[0];
            if (first != null)
                EnterState(first);
        }

        public void Update()
        {
            if (!_started || _activeState == null)
                return;
            _activeState.OnUpdate(Version);
        }

        /// <summary>
        /// Sends an event to the active state (starting the FSM first if needed). Without a
        /// matching transition nothing happens.
        /// </summary>
        public void Event(string eventName)
        {
            if (_exiting || string.IsNullOrEmpty(eventName))
                return;
            if (!_started)
                Start();
            var transition = _activeState?.FindTransition(eventName);
            if (transition == null)
                return;
            var target = GetState(transition.ToState);
            if (target == null)
            {
                Debug.LogWarning("Fsm " + name + ": no state " + transition.ToState + " for event " + eventName);
                return;
            }

            _exiting = true;
            try
            {
                _activeState.OnExit();
            }
            finally
            {
                _exiting = false;
            }

            EnterState(target);
        }

        public void Event(FsmEvent fsmEvent)
        {
            if (fsmEvent != null)
                Event(fsmEvent.Name);
        }

        private void EnterState(FsmState state)
        {
            Version++;
            _activeState = state;
            state.OnEnter(Version);
        }

        internal void InitStates()
        {
            foreach (var state in states ?? new FsmState[0])
                state?.Init(this);
        }
    }
}
