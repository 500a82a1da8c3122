/*
 * Holds cloud connection settings set in the Unity inspector, works out the server base URL when
 * the component wakes, and writes logs for request outcomes. The constructor stores the newest
 * instance in a static field so other code can reach these settings. Awake then fills Url from
 * ServerType and Site and loads Token. Log reads a request state object and chooses a warning or a
 * plain log entry from its HTTP state and response code.
 */
using UnityEngine;

public class CloudInitializing : MonoBehaviour
{
    #region DataMembers
    /// <summary>
    /// Static handle set by the constructor; if several components are built, the last one
    /// constructed wins.
    /// </summary>
    public static CloudInitializing Instance;
    public string AppID;
    public string AppKey;
    public string Site;
    public string Url;
    public string Token;
    public bool IsDebug;
    public CloudServerType ServerType;
    #endregion DataMembers

    #region Constructor
    public CloudInitializing()
    {
        Instance = this;
    }
    #endregion Constructor

    #region Init
    private void Awake()
    {
        // Url depends on ServerType and Site already holding their serialized values, which Unity
        // assigns after construction, so it is resolved here rather than in the constructor.
        Url = GetUrlByServerType(ServerType);
        Token = DB.GetString("kiitoken");
    }

    /// <summary>
    /// Site is matched without regard to case, so "CN" and "cn" give the same URL. For any type
    /// other than Kii, cn and cn3 share one host, and us, jp and sg share another. Any other site
    /// code, including an empty one, returns an empty string. Site must not be null.
    /// </summary>
    public string GetUrlByServerType(CloudServerType type)
    {
        if (type == CloudServerType.Kii)
        {
            switch (Site.ToLower())
            {
                case "cn":
                    return "https://api-cn2.kii.com";
                case "cn3":
                    return "https://api-cn3.kii.com";
                case "us":
                    return "https://api.kii.com";
                case "jp":
                    return "https://api-jp.kii.com";
                case "sg":
                    return "https://api-sg.kii.com";
            }
        }
        else
        {
            switch (Site.ToLower())
            {
                case "cn":
                case "cn3":
                    return "http://203.0.113.10:88";
                case "us":
                case "jp":
                case "sg":
                    return "http://203.0.113.20:89";
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// 打印云服务器请求日志
    /// </summary>
    public void Log(CloudRequestState cloudState)
    {
        // A response code of -1 is treated as a failed connection and returns before the state
        // switch, so nothing else is logged for it.
        if (cloudState.ResponseCode == -1)
        {
            CloudLog.LogWarning("[Cloud] can't connect server!");
            return;
        }
        // States not listed in this switch write no log.
        switch (cloudState.State)
        {
            case BestHTTP.HTTPRequestStates.Aborted:
                CloudLog.LogWarning("[Cloud] " + System.DateTime.UtcNow.ToString() + "  " + cloudState.Message + "  " + cloudState.Method + " code:" + cloudState.ResponseCode + "  " + cloudState.Url + "\r\n request cancel!");
                break;
            case BestHTTP.HTTPRequestStates.ConnectionTimedOut:
                CloudLog.LogWarning("[Cloud] " + System.DateTime.UtcNow.ToString() + "  " + cloudState.Message + "  " + cloudState.Method + " code:" + cloudState.ResponseCode + "  " + cloudState.Url + "\r\n connect to server timeout!");
                break;
            case BestHTTP.HTTPRequestStates.Error:
                CloudLog.LogWarning("[Cloud] " + System.DateTime.UtcNow.ToString() + "  " + cloudState.Message + "  " + cloudState.Method + " code:" + cloudState.ResponseCode + "  " + cloudState.Url + "\r\n request error!");
                break;
            case BestHTTP.HTTPRequestStates.Finished:
                // Successful responses log the request body followed by the response text.
                if (cloudState.ResponseSuccess)
                {
                    CloudLog.Log("[Cloud] " + System.DateTime.UtcNow.ToString() + "  " + cloudState.Method + " code:" + cloudState.ResponseCode + "  " + cloudState.Url + "\r\n" + cloudState.RequestData + "\r\nResponse\r\n" + cloudState.DataText);
                }
                else if (cloudState.ResponseCode != 409 && cloudState.ResponseCode != 404)
                {
                    CloudLog.Log("[Cloud] " + System.DateTime.UtcNow.ToString() + "  " + cloudState.Message + " code:" + cloudState.ResponseCode + "  " + cloudState.Method + " " + cloudState.Url + "\r\n server response faile! server code:" + cloudState.ResponseCode + "\r\n" + cloudState.DataText + "\r\n" + cloudState.RequestData);
                }
                break;
            case BestHTTP.HTTPRequestStates.TimedOut:
                CloudLog.LogWarning("[Cloud] " + System.DateTime.UtcNow.ToString() + "  " + cloudState.Message + " code:" + cloudState.ResponseCode + "  " + cloudState.Method + " " + cloudState.Url + "\r\n request timeout!");
                break;
        }
    }
    #endregion Init
}
