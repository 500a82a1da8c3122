// Stand-in for PlayMaker's PlayMakerFSM: the component that owns an Fsm and runs it each frame.
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    // An FSM authored in a prefab is engine art: a placeholder FSM has no states and does nothing
    // (unless the host gives the prefab its plainest form). Instantiate copies it with the prefab.
    public Fsm Fsm { get; private set; } = new Fsm();

    public FsmVariables FsmVariables
    {
        get { return Fsm.Variables; }
    }

    private void Start()
    {
        Fsm.Owner = gameObject;
        Fsm.Start();
    }

    private void Update()
    {
        Fsm.Update();
    }
}
