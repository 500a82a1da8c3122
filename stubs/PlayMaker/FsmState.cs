// Stand-in for PlayMaker's FsmState: a named list of actions and its event transitions.
using System.Collections.Generic;

namespace HutongGames.PlayMaker
{
    public class FsmState
    {
        public FsmState(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public List<FsmStateAction> Actions { get; } = new List<FsmStateAction>();

        // Event name -> name of the state it leads to.
        public Dictionary<string, string> Transitions { get; } = new Dictionary<string, string>();

        public FsmState AddTransition(string eventName, string toState)
        {
            Transitions[eventName] = toState;
            return this;
        }
    }
}
