namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Base of the role actions: OnEnter runs OnEnterImpl, and in fast story mode the action ends at
    /// once instead of waiting for its animation, timer or walk.
    /// </summary>
    public abstract class FsmStateActionFastFinish : FsmStateAction
    {
        public override void OnEnter()
        {
            OnEnterImpl();
            if (SingletonClass<StoryManager>.Singleton.FastStory)
            {
                Finish();
            }
        }

        public virtual void OnEnterImpl()
        {
        }
    }
}
