// Stand-in for PlayMaker's PlayMakerGlobals: the global variables every FSM shares.
using HutongGames.PlayMaker;

public class PlayMakerGlobals
{
    public static PlayMakerGlobals Instance { get; } = new PlayMakerGlobals();

    public FsmVariables Variables { get; } = new FsmVariables();
}
