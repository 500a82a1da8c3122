/*
 * Fills the headers of one cloud request through a single SetHead. Every call gets the app id and
 * app key from HeadParameters, a bearer token only when one is set, and a Content-Type chosen by
 * the public method for its kind of call. The public methods differ only in that content type;
 * delete and download pass none, so they set no Content-Type.
 */
using BestHTTP;

/// <summary>
/// Sets the Kii-style headers: the app id and key, the player's token once signed in, and the
/// content type of the call.
/// </summary>
public class HeadLoader : IServerHead
{
    /// <summary>
    /// One shared instance; the class keeps no other fields, so one request's headers cannot carry
    /// over into another's.
    /// </summary>
    public static readonly HeadLoader Instance = new HeadLoader();

    private void SetHead(HTTPRequest request, HeadParameters head, string contentType)
    {
        request.SetHeader("X-Kii-AppID", head.AppId);
        request.SetHeader("X-Kii-AppKey", head.Appkey);
        // Before sign-in the token is null or empty, so the request goes out without an
        // Authorization header rather than with an empty bearer value.
        if (!string.IsNullOrEmpty(head.Token))
        {
            request.SetHeader("Authorization", "Bearer " + head.Token);
        }
        // Null means the request gets no Content-Type header at all.
        if (contentType != null)
        {
            request.SetHeader("Content-Type", contentType);
        }
    }

    public void SetRegisterHead(HTTPRequest request, HeadParameters head)
    {
        SetHead(request, head, "application/vnd.kii.RegistrationRequest+json");
    }

    public void SetLoginHead(HTTPRequest request, HeadParameters head)
    {
        SetHead(request, head, "application/json");
    }

    public void SetLoginTokenHead(HTTPRequest request, HeadParameters head)
    {
        SetHead(request, head, "application/json");
    }

    public void SetRefreshHead(HTTPRequest request, HeadParameters head)
    {
        SetHead(request, head, "application/json");
    }

    public void SetQueryHead(HTTPRequest request, HeadParameters head)
    {
        // Queries, registrations, user updates and publications use their own JSON content types
        // rather than plain application/json.
        SetHead(request, head, "application/vnd.kii.QueryRequest+json");
    }

    public void SetUpdateUserHead(HTTPRequest request, HeadParameters head)
    {
        SetHead(request, head, "application/vnd.kii.UserUpdateRequest+json");
    }

    public void SetUpdateObjectHead(HTTPRequest request, HeadParameters head)
    {
        SetHead(request, head, "application/json");
    }

    public void SetDeleteHead(HTTPRequest request, HeadParameters head)
    {
        SetHead(request, head, null);
    }

    public void SetServerEndPointHead(HTTPRequest request, HeadParameters head)
    {
        SetHead(request, head, "application/json");
    }

    public void SetDownLoadHead(HTTPRequest request, HeadParameters head)
    {
        SetHead(request, head, null);
    }

    public void SetUploadLoadImgHead(HTTPRequest request, HeadParameters head)
    {
        // Uploads set the content type of the file itself: PNG for images, plain text for text.
        SetHead(request, head, "image/png");
    }

    public void SetUploadLoadTextHead(HTTPRequest request, HeadParameters head)
    {
        SetHead(request, head, "text/plain");
    }

    public void SetPublishHead(HTTPRequest request, HeadParameters head)
    {
        SetHead(request, head, "application/vnd.kii.ObjectBodyPublicationRequest+json");
    }
}
