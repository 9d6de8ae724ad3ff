// Stand-in for PlayMakerFSM (PlayMaker): the MonoBehaviour that hosts one Fsm and drives it from Start and Update.
using HutongGames.PlayMaker;
using UnityEngine;

/// <summary>
/// Starts its <see cref="Fsm"/> in Start and updates it every frame. Tests build the FSM in code
/// through <c>Fsm.AddState(...)</c>, <c>FsmState.AddTransition(...)</c> and <c>FsmState.AddAction(...)</c>.
/// </summary>
public class PlayMakerFSM : MonoBehaviour
{
    [SerializeField] private Fsm fsm = new Fsm();

    public Fsm Fsm
    {
        get
        {
            if (fsm == null)
                fsm = new Fsm();
            fsm.Owner = this;
            return fsm;
        }
        set
        {
            fsm = value;
            if (fsm != null)
            {
                fsm.Owner = this;
                fsm.InitStates();
            }
        }
    }

    public FsmState[] FsmStates => Fsm.States;

    public string ActiveStateName => Fsm.ActiveStateName;

    public void SendEvent(string eventName)
    {
        Fsm.Event(eventName);
    }

    private void Awake()
    {
        Fsm.InitStates();
    }

    private void Start()
    {
        Fsm.Start();
    }

    private void Update()
    {
        Fsm.Update();
    }
}
