// Stand-in for PlayMaker's Fsm: a small runner of states, their actions and event transitions.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public class Fsm : ICloneable
    {
        // The event a state sends itself when all its actions have finished.
        public const string FinishedEvent = "FINISHED";

        private readonly List<FsmState> m_states = new List<FsmState>();

        public GameObject Owner { get; set; }

        public FsmVariables Variables { get; } = new FsmVariables();

        public FsmState ActiveState { get; private set; }

        // The first state added is the start state.
        public FsmState AddState(string name, params FsmStateAction[] actions)
        {
            FsmState state = new FsmState(name);
            state.Actions.AddRange(actions);
            m_states.Add(state);
            return state;
        }

        // A copy for an instantiated prefab: the same states and transitions, each with its own actions, nothing running.
        public object Clone()
        {
            // PlayMaker copies variables and events too; this copy starts with empty variables.
            Fsm copy = new Fsm();
            foreach (FsmState state in m_states)
            {
                FsmState s = copy.AddState(state.Name, state.Actions.ConvertAll(a => a.Copy()).ToArray());
                foreach (KeyValuePair<string, string> t in state.Transitions)
                {
                    s.AddTransition(t.Key, t.Value);
                }
            }
            return copy;
        }

        private FsmState GetState(string name)
        {
            return m_states.Find(s => s.Name == name);
        }

        public void Start()
        {
            // PlayMaker enters the FSM's chosen start state; here it is always the first added,
            // and Start does nothing once a state is active.
            if (ActiveState == null && m_states.Count > 0)
            {
                EnterState(m_states[0]);
            }
        }

        public void Update()
        {
            FsmState state = ActiveState;
            if (state == null)
            {
                return;
            }
            foreach (FsmStateAction action in state.Actions.ToArray())
            {
                if (ActiveState != state)
                {
                    return;
                }
                if (!action.Finished)
                {
                    action.OnUpdate();
                }
            }
            CheckFinished(state);
        }

        // Moves to the state the active state's transition table names for this event.
        public void Event(string eventName)
        {
            string target;
            // Only the active state's own transitions are looked up; PlayMaker's global
            // transitions, which lead from any state, do not exist here.
            if (ActiveState == null || !ActiveState.Transitions.TryGetValue(eventName, out target))
            {
                return;
            }
            ExitState();
            EnterState(GetState(target));
        }

        private void EnterState(FsmState state)
        {
            ActiveState = state;
            foreach (FsmStateAction action in state.Actions)
            {
                action.Fsm = this;
                action.Finished = false;
            }
            foreach (FsmStateAction action in state.Actions.ToArray())
            {
                if (ActiveState != state)
                {
                    return;
                }
                action.OnEnter();
            }
            CheckFinished(state);
        }

        private void ExitState()
        {
            FsmState state = ActiveState;
            ActiveState = null;
            foreach (FsmStateAction action in state.Actions)
            {
                action.OnExit();
            }
        }

        private void CheckFinished(FsmState state)
        {
            if (ActiveState == state && state.Actions.TrueForAll(a => a.Finished))
            {
                Event(FinishedEvent);
            }
        }
    }
}
