/*
 * Turns the outcome of one BestHTTP request into a plain record of its state, URL, method, status
 * code, message and reply text, which callers receive through their callbacks. The parameterless
 * constructor describes a request that was never sent and reports success with code 200. A static
 * map keyed by request hash code holds CloudError entries, and OnSuccess drops the entry for a
 * finished request.
 */
using System;
using BestHTTP;
using System.Collections.Generic;
public class CloudRequestState
{
    private static Dictionary<int, CloudError> m_errorMap = new Dictionary<int, CloudError>();

    public CloudRequestState(HTTPRequest request, HTTPResponse response)
    {
        State = request.State;
        Url = request.Uri.ToString();
        Method = request.MethodType.ToString();
        // The request body is decoded only in debug mode, so otherwise RequestData stays null.
        if ( CloudInitializing.Instance.IsDebug && request.RawData != null)
        {
            RequestData = System.Text.Encoding.UTF8.GetString(request.RawData, 0, request.RawData.Length);
        }
        ResponseCode = -1;
        if (response != null)
        {
            ResponseCode = response.StatusCode;
            Message = response.Message;
            DataText = response.DataAsText;
            ResponseSuccess = response.IsSuccess;
            CloudInitializing.Instance.Log(this);
        }
        else
        {
            CloudLog.Log("[kiicloud] can't connect server! " + request.Uri.ToString());
            // -9999 marks a request that got no response at all, keeping it apart from real HTTP
            // status codes.
            ResponseCode = -9999;
            Message = "can't connect server!";
            ResponseSuccess = false;
        }
    }

    public CloudRequestState()
    {
        ResponseCode = 200;
        ResponseSuccess = true;
        CloudLog.Log("[kiicloud] request need't to upload server!");
    }

    class CloudError
    {
        public HTTPRequest Request { get; set; }
        public int RetryCount { get; set; }
    }


    public HTTPRequestStates State { get; set; }

    public int ResponseCode { get; set; }

    public string Message { get; set; }

    public bool ResponseSuccess { get; set; }

    public string Url { get; set; }

    public string Method { get; set; }

    public string RequestData { get; set; }

    public string DataText { get; set; }

    public static void OnError(HTTPRequest request)
    {
    }

    public static void OnSuccess(HTTPRequest request)
    {
        // The key is the request's hash code, the same value any entry for this request would use.
        int code = request.GetHashCode();
        m_errorMap.Remove(code);
    }
}
