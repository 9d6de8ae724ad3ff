// Stand-in for HutongGames.PlayMaker.FsmStateAction (PlayMaker): base of the actions run by an FSM state.
using System;

namespace HutongGames.PlayMaker
{
    /// <summary>
    /// OnEnter runs when the state is entered; until <see cref="Finish"/> is called, OnUpdate runs
    /// every frame; OnExit runs when the state is left.
    /// </summary>
    [Serializable]
    public abstract class FsmStateAction
    {
        public bool Enabled = true;

        [NonSerialized] private FsmState _state;
        [NonSerialized] private bool _finished;
        [NonSerialized] private bool _entered;

        public Fsm Fsm => _state?.Fsm;

        public bool Finished
        {
            get => _finished;
            set => _finished = value;
        }

        public bool Entered
        {
            get => _entered;
            internal set => _entered = value;
        }

        internal void Init(FsmState state)
        {
            _state = state;
        }

        public virtual void Reset()
        {
        }

        public virtual void OnEnter()
        {
        }

        public virtual void OnUpdate()
        {
        }

        public virtual void OnExit()
        {
        }

        public void Finish()
        {
            if (Finished)
                return;
            Finished = true;
        }
    }
}
