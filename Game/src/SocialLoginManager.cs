using StandIn.Social;

/// <summary>
/// Facebook-style sign-in: the social SDK first, then the cloud account bound to that social
/// account. Each step is shown in the UISocialLoginConnect dialog and on the title screen.
/// </summary>
public class SocialLoginManager
{
    private static SocialLoginManager m_instance;

    public static SocialLoginManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new SocialLoginManager();
            }
            return m_instance;
        }
    }

    public SocialLoginState CurrentLoginState { get; private set; }

    public bool HasLogined()
    {
        return CurrentLoginState == SocialLoginState.Success;
    }

    public void Login()
    {
        SetState(SocialLoginState.LoginingToSDK);
        SocialSignIn.LogIn(OnSignedIn);
    }

    /// <summary>
    /// Leaves the social account and its cloud account; local progress is wiped by the dialog.
    /// </summary>
    public void LogOut()
    {
        SetState(SocialLoginState.UnLogin);
        CloudLoginManager.Instance.LogOut();
    }

    private void OnSignedIn(string socialId)
    {
        if (socialId == null)
        {
            SetState(SocialLoginState.Failed);
            return;
        }
        SetState(SocialLoginState.LoginingToKii);
        CloudLoginManager.Instance.LoginWithSocial(socialId, success => SetState(success ? SocialLoginState.Success : SocialLoginState.Failed));
    }

    private void SetState(SocialLoginState state)
    {
        CurrentLoginState = state;
        // Created here so that RefreshLoginingState can open it.
        UIWindowManager.Singleton.GetUIWindow<UISocialLoginConnect>();
        UISocialLoginConnect.RefreshLoginingState();
        UILogin login = UIWindowManager.Singleton.GetUIWindowIfExist<UILogin>();
        if (login != null)
        {
            login.RefreshLoginUI(state);
        }
    }
}
