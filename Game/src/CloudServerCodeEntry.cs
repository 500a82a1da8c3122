/*
 * Calls a named server-code endpoint of the app's current version by POST and passes the reply,
 * parsed as a JSON object, to a callback. The constructor copies settings from CloudInitializing
 * into HeadPars, which feeds only the headers. The URL is built from CloudInitializing at the time
 * of each call.
 */
using UnityEngine;
using System;
using BestHTTP;
using Newtonsoft.Json.Linq;

public class CloudServerCodeEntry
{
    public CloudServerCodeEntry()
    {

        HeadPars = new HeadParameters()
        {
            AppId = CloudInitializing.Instance.AppID,
            Appkey = CloudInitializing.Instance.AppKey,
            Token = CloudInitializing.Instance.Token,
            ServerType = CloudInitializing.Instance.ServerType,
            Url =CloudInitializing.Instance.Url
        };
    }

    /// <summary>
    /// Changing HeadPars after construction changes the headers only, not the target URL.
    /// </summary>
    public HeadParameters HeadPars { get; set; }
    public void Execute(string serverPoint, JObject paras = null, Action<JObject, CloudRequestState> callback = null)
    {
        // serverPoint is appended as the last path segment, so "login" ends the URL with
        // server-code/versions/current/login.
        string url = string.Format("{0}/api/apps/{1}/server-code/versions/current/{2}", CloudInitializing.Instance.Url, CloudInitializing.Instance.AppID, serverPoint);
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Post, (req, resp) =>
        {
            try
            {
                CloudRequestState state = new CloudRequestState(req, resp);

                // No response also gives ResponseSuccess false. A reply that is not a JSON object
                // reaches the callback as null data, as a failure does.
                if (state.ResponseSuccess)
                {
                    JObject data = null;
                    try
                    {
                        data = JObject.Parse(resp.DataAsText);
                    }
                    catch (Newtonsoft.Json.JsonReaderException ex)
                    {
                        CloudLog.LogError(ex);
                    }
                    if (callback != null)
                        callback(data, state);
                }
                else
                {
                    if (callback != null)
                        callback(null, state);
                }
                // Runs for failed replies as well as successful ones.
                CloudRequestState.OnSuccess(req);
            }
            catch(Exception ex)
            {
                CloudLog.LogError(ex);
                CloudRequestState.OnError(req);
            }
        }
        );
        HeadLoader.Instance.SetServerEndPointHead(request,HeadPars);
        // With null paras no body is set, and the POST goes out empty.
        if (paras != null)
        {
            request.RawData = System.Text.Encoding.UTF8.GetBytes(paras.ToString());
        }
        HTTPManager.SendRequest(request);
    }

}
