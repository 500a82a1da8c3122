// Stand-in for PlayMaker's FsmStateAction: one action of an FSM state, run by the owning Fsm.
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public abstract class FsmStateAction
    {
        public Fsm Fsm { get; set; }

        public GameObject Owner
        {
            get { return Fsm.Owner; }
        }

        public bool Finished { get; internal set; }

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

        internal FsmStateAction Copy()
        {
            return (FsmStateAction)MemberwiseClone();
        }

        // Marks the action done; the state moves on once all its actions are done.
        public void Finish()
        {
            Finished = true;
        }

        protected void Destroy(Object obj)
        {
            Object.Destroy(obj);
        }
    }
}
