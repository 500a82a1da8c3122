using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Signs the player in to the cloud save server and moves the [CloudSyncFlag] fields of
/// LocalUser.Current up and down by their CloudKey. Created on first use on a GameObject of its own,
/// together with the CloudInitializing whose Url comes from the main config's "CloudUrl"; with no
/// address there the game stays offline. Signs in by itself when loading has finished.
/// </summary>
public class CloudLoginManager : MonoBehaviour
{
    private const string USER_BUCKET = "UserData";
    private const string PUBLIC_BUCKET = "PublicData";

    private static CloudLoginManager m_instance;
    private static readonly FieldInfo[] m_syncFields = typeof(LocalUser).GetFields()
        .Where(f => f.GetCustomAttribute<CloudSyncFlagAttribute>() != null).ToArray();

    private CloudObject m_publicData;
    private bool m_autoLoginStarted;

    public static CloudLoginManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                Create();
            }
            return m_instance;
        }
    }

    public event Action<KiiLoginState> OnLoginStateChange;

    public KiiLoginState CurrLoginState { get; private set; }

    /// <summary>
    /// Whether the last sign-in found progress on the server ahead of the local one.
    /// </summary>
    public bool GetNewProgress { get; private set; }

    public string GetNewProgressMsg
    {
        get { return string.Format(Localization.Get("LoginSuccessProgressDownloaded"), LocalUser.Current.StageAvailableCount); }
    }

    private static void Create()
    {
        GameObject go = new GameObject("CloudLoginManager");
        // Inactive until the inspector values are in, because CloudInitializing.Awake reads them.
        go.SetActive(false);
        CloudInitializing init = go.AddComponent<CloudInitializing>();
        init.AppID = "castle-app";
        init.AppKey = "castle-key";
        init.Site = "";
        init.ServerType = CloudServerType.LandeTro;
        m_instance = go.AddComponent<CloudLoginManager>();
        go.SetActive(true);

        ConfigOperator config = new ConfigOperator("Config/CustomConfig");
        config.Read();
        init.Url = config.GetStringValue("CloudUrl");
    }

    // Signs in once loading has finished: the windows that hear the result refresh the HUD.
    private void Update()
    {
        if (m_autoLoginStarted || !Match3Application.Singleton.LoadingFinished)
        {
            return;
        }
        m_autoLoginStarted = true;
        // Made first so that its handler hears the result; it shows "connecting" as its reconnect
        // button does, and nothing when offline.
        UICloudConnect connect = UIWindowManager.Singleton.GetUIWindow<UICloudConnect>();
        RetryAutoLogin();
        connect.ShowWifiState();
    }

    public void RetryAutoLogin()
    {
        Login(null, null);
    }

    /// <summary>
    /// Signs in as the cloud account bound to a social account (SocialLoginManager).
    /// </summary>
    public void LoginWithSocial(string socialId, Action<bool> onDone)
    {
        Login(socialId, onDone);
    }

    /// <summary>
    /// Forgets the cloud account; the next sign-in makes a new one.
    /// </summary>
    public void LogOut()
    {
        DB.DeleteKey("kiitoken");
        CloudInitializing.Instance.Token = "";
        CloudStore.Instance.CurrentUser = null;
        SetState(KiiLoginState.LogOut);
        RetryAutoLogin();
    }

    private void Login(string socialId, Action<bool> onDone)
    {
        CloudInitializing init = CloudInitializing.Instance;
        if (string.IsNullOrEmpty(init.Url))
        {
            SetState(KiiLoginState.OffLine);
            if (onDone != null) onDone(false);
            return;
        }
        SetState(KiiLoginState.Logining);

        // The stored token (sent as a header) names the returning player; without one the server
        // makes a new account.
        JObject paras = new JObject();
        if (socialId != null)
        {
            paras["socialId"] = socialId;
        }
        new CloudServerCodeEntry().Execute("login", paras, (data, state) =>
        {
            if (data == null)
            {
                LoginEnd(false, onDone);
                return;
            }
            init.Token = data["token"].ToString();
            DB.SetString("kiitoken", init.Token);
            string userId = data["userId"].ToString();
            HeadParameters pars = new HeadParameters { AppId = init.AppID, Appkey = init.AppKey, Token = init.Token, Url = init.Url, ServerType = init.ServerType };

            m_publicData = new CloudBucket(PUBLIC_BUCKET, BucketScope.Application, pars).NewObject();
            m_publicData.CoverIdWithUserId = true;

            CloudBucket userBucket = new CloudBucket(USER_BUCKET, BucketScope.User, pars);
            CloudObject user = userBucket.NewObject();
            user.LoadFromJObject(new JObject { ["_id"] = userId });
            user.Refresh((found, refreshState) =>
            {
                if (found != null)
                {
                    Download(found);
                    CloudStore.Instance.CurrentUser = found;
                }
                else if (refreshState.ResponseCode == 404)
                {
                    // No save yet: the account starts from the local totals, which the first upload
                    // stores under the user id.
                    GetNewProgress = false;
                    LocalUser.Current.Star_Server = UserData.Singleton.Star;
                    LocalUser.Current.Coins_Server = LocalUser.Current.Coins;
                    LocalUser.Current.Items_Server = DB.GetString("FreeItems");
                    CloudStore.Instance.CurrentUser = userBucket.NewObject();
                    CloudStore.Instance.CurrentUser.CoverIdWithUserId = true;
                }
                LoginEnd(found != null || refreshState.ResponseCode == 404, onDone);
            });
        });
    }

    private void LoginEnd(bool success, Action<bool> onDone)
    {
        SetState(success ? KiiLoginState.LoginSuccess : KiiLoginState.LoginFailed);
        if (onDone != null) onDone(success);
    }

    private void SetState(KiiLoginState state)
    {
        CurrLoginState = state;
        if (OnLoginStateChange != null)
        {
            OnLoginStateChange(state);
        }
    }

    /// <summary>
    /// UseServer takes the server value, UseBetter/UseLower the larger/smaller of two ints (the
    /// server value for other types); the other modes keep the local value.
    /// </summary>
    private void Download(CloudObject user)
    {
        GetNewProgress = user.Get<int>("AvailabeStage") > LocalUser.Current.StageAvailableCount
            || user.Get<int>("CastleMissionProgress") > LocalUser.Current.CastleMissionProgress;
        foreach (FieldInfo field in m_syncFields)
        {
            CloudSyncFlagAttribute flag = field.GetCustomAttribute<CloudSyncFlagAttribute>();
            if (!user.Has(flag.CloudKey))
            {
                continue;
            }
            object server = user[flag.CloudKey].ToObject(field.FieldType);
            object local = field.GetValue(LocalUser.Current);
            switch (flag.DownloadMode)
            {
                case CloudSyncMode.UseServer:
                    field.SetValue(LocalUser.Current, server);
                    break;
                case CloudSyncMode.UseBetter:
                    field.SetValue(LocalUser.Current, local is int ? Math.Max((int)local, (int)server) : server);
                    break;
                case CloudSyncMode.UseLower:
                    field.SetValue(LocalUser.Current, local is int ? Math.Min((int)local, (int)server) : server);
                    break;
            }
        }
        // Kept for a start without the server: Match3Application reads these back from DB.
        DB.SetInt("StageAvailableCount", LocalUser.Current.StageAvailableCount);
        DB.SetInt("FinishedStageCount", LocalUser.Current.FinishedStageCount);
        DB.SetInt("DailyRewardedDay", LocalUser.Current.DailyRewardedDay);
        DB.SetInt("DailyGetRewardDay", LocalUser.Current.DailyGetRewardDay);
        DB.SetString("DisplayName", LocalUser.Current.DisplayName);
    }

    /// <summary>
    /// Sends every [CloudSyncFlag] field of LocalUser.Current; only the changed ones go out.
    /// </summary>
    public void UploadUserData(Action onSuccess, Action onFail)
    {
        if (CurrLoginState != KiiLoginState.LoginSuccess)
        {
            if (onFail != null) onFail();
            return;
        }
        CloudObject user = CloudStore.Instance.CurrentUser;
        foreach (FieldInfo field in m_syncFields)
        {
            object value = field.GetValue(LocalUser.Current);
            user[field.GetCustomAttribute<CloudSyncFlagAttribute>().CloudKey] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
        }
        UICloudConnect connect = UIWindowManager.Singleton.GetUIWindow<UICloudConnect>();
        connect.ShowSyncData();
        user.Save((saved, state) =>
        {
            if (saved != null)
            {
                connect.SyncEnd();
                if (onSuccess != null) onSuccess();
            }
            else
            {
                connect.SyncFailed();
                if (onFail != null) onFail();
            }
        });
    }

    /// <summary>
    /// The head of another player's public record, or the player's own head for null.
    /// </summary>
    public string GetUserHeadStr(CloudObject user)
    {
        return user == null ? LocalUser.Current.LocalHead : user.Get<string>("HeadUrl");
    }

    /// <summary>
    /// Updates the player's public record (name, head, stage) that other players see.
    /// </summary>
    public void RefreshMyPublicData()
    {
        if (CurrLoginState != KiiLoginState.LoginSuccess)
        {
            return;
        }
        m_publicData["displayName"] = LocalUser.Current.GetDisplayName();
        m_publicData["HeadUrl"] = LocalUser.Current.LocalHead;
        m_publicData["AvailabeStage"] = LocalUser.Current.StageAvailableCount;
        m_publicData.Save();
    }

    /// <summary>
    /// Renames the player while signed in; the caller then uploads. False when not signed in.
    /// </summary>
    public bool ChangeName(string name)
    {
        if (CurrLoginState != KiiLoginState.LoginSuccess)
        {
            return false;
        }
        LocalUser.Current.DisplayName = name;
        DB.SetString("DisplayName", name);
        RefreshMyPublicData();
        return true;
    }
}
