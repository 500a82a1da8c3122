// The map screen; on the first start it opens with the title screen.
public abstract class LoginState : State
{
    public static LoginState Instance { get; set; }

    protected bool m_bFocus;
    protected int m_updateCount;

    public abstract void PopChallengeListUI();

    public abstract void PopUpInviteFriend();

    protected abstract void RemoveLoadingPanel();

    public override void DoInitState()
    {
        base.DoInitState();
        // UILogin's OnShow sets InitFinished, so the title shows once, after loading.
        if (!GlobalVars.InitFinished)
        {
            UIWindowManager.Singleton.GetUIWindow<UILogin>().ShowWindow();
        }
    }
}
