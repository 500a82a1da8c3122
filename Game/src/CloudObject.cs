/*
 * Wraps one record stored in a cloud bucket as JSON and moves it to and from the server over HTTP
 * with BestHTTP. CloudObject holds the fields, builds each request URL from its bucket's HeadPars
 * and a format string, and merges successful replies back into its JSON. CloudObjectBody handles
 * the separate text or image body of the same record through a second URL template. Every request
 * gets its headers from HeadLoader, is sent through HTTPManager, and reports to a callback with a
 * CloudRequestState, where null data marks a failed reply. BelongBucket has to be set before any
 * request, because URL choice and the Kii/LandeTro branching both read it.
 */
using UnityEngine;
using System;
using BestHTTP;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
 
/// <summary>
/// Keeps each object's fields in two JSON sets. m_clientdata is the local view that reads and edits
/// use. m_serverdata is the last state known from the server, kept only for LandeTro, so that Save()
/// can send just the fields that differ.
/// </summary>
public class CloudObject
{
    /// <summary>
    /// Format string that CreateUrl fills with the server URL, app id, bucket name and the objects
    /// path segment, in that order. Only the two-argument constructor sets it, or
    /// LoadFromCloudObject copies it.
    /// </summary>
    private string m_url;
    private JObject m_clientdata = new JObject();
    private JObject m_serverdata = new JObject();
    /// <summary>
    /// Epoch base for ModifyTime and CreateTime, which add the stored millisecond counts to it. It
    /// carries no time zone kind.
    /// </summary>
    private DateTime m_defaultTime = new DateTime(1970, 1, 1);
    public CloudObject()
    {

    }

    /// <summary>
    /// BelongBucket is assigned before Body is created because the CloudObjectBody constructor
    /// reads the bucket's Scope to pick its URL template. Swapping the two lines would make that
    /// constructor see a null bucket.
    /// </summary>
    public CloudObject(string url ,CloudBucket belongBucket):this()
    {
        BelongBucket = belongBucket;
        Body = new CloudObjectBody(this);
        m_url = url;
    }

    /// <summary>
    /// Built from the bucket name and Id alone. For an object not yet saved, Id is empty and the
    /// string ends in "objects/".
    /// </summary>
    public string Url
    {
		get { return "kiicloud://buckets/"+BelongBucket.Name+"/objects/"+Id;}
    }

    /// <summary>
    /// Read and written on the client view only, so on LandeTro a new owner goes out with the next
    /// Save() if it differs from the server set.
    /// </summary>
    public string Owner
    {
        get
        {
            if (m_clientdata.Has("_owner"))
            {
                return m_clientdata["_owner"].ToString();
            } 
            return string.Empty;
        }
        set
        {
            m_clientdata["_owner"] = value;
        }
    }

    /// <summary>
    /// Empty until a Save() reply or loaded data fills _id. An empty Id makes both Save overloads
    /// create a new object instead of patching one.
    /// </summary>
    public string Id
    { 
        get 
        {
            if (m_clientdata.Has("_id"))
            {
                return m_clientdata["_id"].ToString();
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// 标记上层 用userid 来覆盖id
    /// </summary>
    /// <value><c>true</c> if cover identifier with user identifier; otherwise, <c>false</c>.</value>
    public bool CoverIdWithUserId { get; set; }

    public CloudBucket BelongBucket { get;private set;}

    public CloudObjectBody Body { get;private set;}

    /// <summary>
    /// Reads _modified as milliseconds after 1970-01-01, so a stored 1500 gives 00:00:01.5 on that
    /// day. The key has to be present and numeric, because there is no fallback value.
    /// </summary>
    public DateTime ModifyTime
    {
        get
        {
            return m_defaultTime.AddMilliseconds(Convert.ToDouble(m_clientdata["_modified"].ToString()));
        }
    }

    public DateTime CreateTime
    {
        get
        {
            return m_defaultTime.AddMilliseconds(Convert.ToDouble(m_clientdata["_created"].ToString()));
        }
    }
    public string Version{ get;private set;}

    /// <summary>
    /// On LandeTro the loaded fields also go into the server set. They then count as unchanged, and
    /// the next Save() does not resend them.
    /// </summary>
    public void LoadFromJson(JObject data, CloudBucket belongBucket)
    {
        BelongBucket = belongBucket;
        // Only incoming keys are overwritten. Keys already present in either set but absent from
        // data keep their values.
        foreach (KeyValuePair<string,JToken> kv in data)
        {
            if (BelongBucket.HeadPars.ServerType == CloudServerType.LandeTro)
            {
                m_serverdata[kv.Key] = data[kv.Key];
            }
            m_clientdata[kv.Key] = data[kv.Key];
        }
    }

    /// <summary>
    /// Writes only the client view. On LandeTro every key loaded here counts as changed on the next
    /// Save().
    /// </summary>
    public void LoadFromJObject(JObject data)
    {
        foreach (KeyValuePair<string, JToken> kv in data)
        {
            m_clientdata[kv.Key] = data[kv.Key];
        }
    }

    /// <summary>
    /// Copies the other object's client fields, and on LandeTro its server-set values for the same
    /// keys, so pending differences carry over as they were. The URL template and Body are also
    /// taken from obj. With coverHead false the bucket stays, so later requests combine this bucket
    /// with obj's template, and Body still belongs to obj.
    /// </summary>
    public void LoadFromCloudObject(CloudObject obj, bool coverHead = true)
    {
        foreach (KeyValuePair<string, JToken> kv in obj.m_clientdata)
        {
            if (obj.BelongBucket.HeadPars.ServerType == CloudServerType.LandeTro)
            {
                m_serverdata[kv.Key] = obj.m_serverdata[kv.Key];
            }
            m_clientdata[kv.Key] = obj.m_clientdata[kv.Key];
        }
        if (coverHead)
            BelongBucket = obj.BelongBucket;
        m_url = obj.m_url;
        Body = obj.Body;
    }
    
    /// <summary>
    /// Sends the given data object as serialized by JsonConvert, not the client view, so no diff
    /// against the server set is made. On success the callback gets back the same data instance,
    /// and on failure it gets null. If an exception is thrown inside the handler, it is logged and
    /// the callback is not run.
    /// </summary>
    public void Save<TData>(TData data,Action<TData, CloudRequestState> callback = null) where TData :class,new()
    {
        string url = CreateUrl();
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Post, (req, resp) =>
          {
            try
            {
                CloudRequestState state = new CloudRequestState(req, resp);
                if (state.State == HTTPRequestStates.Finished && state.ResponseSuccess)
                {
                    JObject value = JObject.Parse(resp.DataAsText);
                    // A create response carries objectID and createdAt, and on LandeTro modifiedAt.
                    // They are stored under the underscored keys that Id, CreateTime and ModifyTime read.
                    if (string.IsNullOrEmpty(Id))
                    {
                        m_clientdata["_id"] = value["objectID"].ToString();
                        if (BelongBucket.HeadPars.ServerType == CloudServerType.LandeTro)
                        {
                            m_clientdata["_modified"] = value["modifiedAt"].ToString();
                        }
                        m_clientdata["_created"] = value["createdAt"].ToString();
                    }
                    else
                    {
                        // On an update, every field in the reply is merged into the client view.
                        // On LandeTro the fields also go into the server set, so they count as
                        // unchanged.
                        foreach (KeyValuePair<string, JToken> kv in value)
                        {
                            if (BelongBucket.HeadPars.ServerType == CloudServerType.LandeTro)
                            {
                                m_serverdata[kv.Key] = value[kv.Key];
                            }
                            m_clientdata[kv.Key] = value[kv.Key];
                        }
                    }   
                    if (callback != null)
                    {
                        callback(data,state);
                    }
                    CloudRequestState.OnSuccess(req);
                }
                else
                {
                    if (callback != null)
                    {
                        callback(null,state);
                    }
                }
            }
            catch(Exception ex)
            {
                CloudLog.LogError(ex);
                CloudRequestState.OnError(req);
            }
          }
        );
        // Headers come from the bucket's HeadPars. Once an Id is known, the PATCH override below
        // turns the POST into an update of the existing object.
        HeadLoader.Instance.SetUpdateObjectHead(request,BelongBucket.HeadPars);
        if (!string.IsNullOrEmpty(Id))
        {
            request.SetHeader("X-HTTP-Method-Override", "PATCH");
        }
        request.RawData = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data));
        HTTPManager.SendRequest(request);
    }

    /// <summary>
    /// Fetches the object by GET and merges every returned field into the client view, and on
    /// LandeTro into the server set too. Local edits to those keys are therefore overwritten and
    /// stop counting as changed, while keys the reply lacks keep their local values. The callback
    /// gets this object on success and null on failure.
    /// </summary>
    public void Refresh(Action<CloudObject,CloudRequestState> callback = null)
    {
        string url = CreateUrl();
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, (req, resp) =>
          {
            try
            {
                CloudRequestState state = new CloudRequestState(req,resp);
                if (req.State == HTTPRequestStates.Finished && req != null && resp.IsSuccess)
                {
                    JObject data = JObject.Parse(resp.DataAsText);
                    foreach (KeyValuePair<string, JToken> kv in data)
                    {
                        if (BelongBucket.HeadPars.ServerType == CloudServerType.LandeTro)
                        {
                            m_serverdata[kv.Key] = data[kv.Key];
                        }
                        m_clientdata[kv.Key] = data[kv.Key];
                    }
                    if (callback != null)
                    {
                        callback(this,state);
                    }
                    CloudRequestState.OnSuccess(req);
                }
                else
                {
                    if (callback != null)
                    {
                        callback(null,state);
                    }
                }
            }
            catch(Exception ex)
            {
                CloudLog.LogError(ex);
                CloudRequestState.OnError(req);
            }
          }
        );
        HeadLoader.Instance.SetUpdateObjectHead(request, BelongBucket.HeadPars);

        HTTPManager.SendRequest(request);
    }

	/// <summary>
	/// Kii gets every client field. LandeTro gets only the fields whose text differs from the server
	/// set.
	/// </summary>
	public void Save(Action<CloudObject, CloudRequestState> callback = null)
	{
		string url = CreateUrl ();
		HTTPRequest request = new HTTPRequest (new Uri (url), HTTPMethods.Post, (req, resp) => {
			try {
				CloudRequestState state = new CloudRequestState (req, resp);
				if (state.State == HTTPRequestStates.Finished && state.ResponseSuccess) {
					JObject value = JObject.Parse (resp.DataAsText);
					if (string.IsNullOrEmpty (Id)) {
						m_clientdata ["_id"] = value ["objectID"].ToString ();
						m_clientdata ["_created"] = value ["createdAt"].ToString ();
						if (BelongBucket.HeadPars.ServerType == CloudServerType.LandeTro) {
							m_clientdata ["_modified"] = value ["modifiedAt"].ToString ();
							// After a LandeTro create, the whole client view becomes the server
							// set, so an immediate second Save() finds nothing to send.
							foreach (KeyValuePair<string, JToken> kv in m_clientdata) {
								m_serverdata [kv.Key] = kv.Value;
							}

						}
					}
					else {
						// On an update reply, the fields returned overwrite both views on LandeTro
						// and only the client view on Kii.
						foreach (KeyValuePair<string, JToken> kv in value) {
							if (BelongBucket.HeadPars.ServerType == CloudServerType.LandeTro) {
								m_serverdata [kv.Key] = value [kv.Key];
							}
							m_clientdata [kv.Key] = value [kv.Key];
						}
					}   
					if (callback != null) {
						callback (this, state);
					}
					CloudRequestState.OnSuccess (req);
				}
				else {
					if (callback != null) {
						callback (null, state);
					}
				}
			}
			catch (Exception ex) {
				CloudLog.LogError (ex);
				CloudRequestState.OnError (req);
			}
		}
		);
		HeadLoader.Instance.SetUpdateObjectHead (request, BelongBucket.HeadPars);
		// Because of this override the same call creates the object the first time and updates it
		// afterwards.
		if (!string.IsNullOrEmpty (Id)) {	
			request.SetHeader ("X-HTTP-Method-Override", "PATCH");
		}
		if (BelongBucket.HeadPars.ServerType == CloudServerType.Kii) {
			// On Kii the whole client view is sent, underscored keys included, since no server set
			// is kept for that server type.
			request.RawData = System.Text.Encoding.UTF8.GetBytes (m_clientdata.ToString());
			HTTPManager.SendRequest (request);
		} else {
			JObject body = new JObject ();
			// The comparison uses ToString text, so a server string "10" and a client number 10
			// both read as 10 and count as unchanged. Objects and arrays are compared by their
			// formatted JSON, so the same keys in a different order count as a change.
			foreach (KeyValuePair<string,JToken> kv in m_clientdata) {
				if (m_serverdata.Has (kv.Key)) {
					string serverText = m_serverdata [kv.Key].ToString ();
					if (!serverText.Equals (kv.Value.ToString ())) {
						body [kv.Key] = kv.Value;
					}
				}
				else {
					body [kv.Key] = kv.Value;
				}
			}
			// coverid is added only to a create, that is, while Id is still empty.
			if (CoverIdWithUserId && string.IsNullOrEmpty (Id)) {
				body ["coverid"] = 1;
			}
			// These keys are removed after the diff, so keys the server assigns are never sent
			// even when the client view holds them.
			body.Remove ("_id");
			body.Remove ("_modified");
			body.Remove ("_created");
			body.Remove ("_version");
			// When there is nothing to send, no request is made. The callback then gets a
			// CloudRequestState built without a request, which reports code 200 and success, so
			// callers see a no-op save as successful. Without a callback nothing happens at all.
			if(body.Count>0)
			{
				request.RawData = System.Text.Encoding.UTF8.GetBytes (body.ToString());
				HTTPManager.SendRequest (request);
			}
			else if(callback!=null)
			{
				callback(this,new CloudRequestState());
			}
		}
	}

    /// <summary>
    /// The callback runs with this object whatever the outcome, so the caller has to read the state
    /// to tell success from failure. The local fields are left as they were.
    /// </summary>
    public void Delete(Action<CloudObject, CloudRequestState> callback = null)
    {
        string url = CreateUrl();
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Delete, (req, resp) =>
        {
            try
            {
                CloudRequestState state = new CloudRequestState(req, resp);
                if (callback != null)
                {
                    callback(this,state);
                }
                CloudRequestState.OnSuccess(req);

            }
            catch(Exception ex)
            {
                CloudLog.LogError(ex);
                CloudRequestState.OnError(req);
            }
        }
        );
        HeadLoader.Instance.SetDeleteHead(request,BelongBucket.HeadPars);

        HTTPManager.SendRequest(request);
    }

    /// <summary>
    /// On Kii only the Application and User scopes produce a URL, and any other scope gives an
    /// empty string. Other server types always use the same format. With Id "a1" the last argument
    /// is "objects/a1", and with no Id it is just "objects".
    /// </summary>
    private string CreateUrl()
    {
        if (BelongBucket.HeadPars.ServerType == CloudServerType.Kii)
        {
            switch (BelongBucket.Scope)
            {
                case BucketScope.Application:
                    return string.Format(m_url, BelongBucket.HeadPars.Url, BelongBucket.HeadPars.AppId, BelongBucket.Name, GetBucketOptString(Id));
                case BucketScope.User:
                    return string.Format(m_url, BelongBucket.HeadPars.Url, BelongBucket.HeadPars.AppId, BelongBucket.Name, GetBucketOptString(Id));
                default:
                    return string.Empty;
            }

        }
        return string.Format(m_url, BelongBucket.HeadPars.Url, BelongBucket.HeadPars.AppId, BelongBucket.Name, GetBucketOptString(Id));
    }

    /// <summary>
    /// The segment picks between the collection path, used for creates, and the single-object path
    /// used for updates, reads and deletes.
    /// </summary>
    private string GetBucketOptString(string id = "")
    {
        if(string.IsNullOrEmpty(id))
        {
            return "objects";
        }
        else
        {
            return "objects/"+id;
        }   
    }

    /// <summary>
    /// Returns default(T) when the key is missing or holds no token, so Get&lt;int&gt;("hp") on a
    /// fresh object gives 0. Otherwise JObject.Value&lt;T&gt; converts the stored token.
    /// </summary>
    public T Get<T>(string key)
    {
        if (m_clientdata.Has(key) && m_clientdata[key] != null)
        {
            return m_clientdata.Value<T>(key);
        }
        return default(T);
    }

    public bool Has(string key)
    {
        return m_clientdata.Has(key);
    }


    /// <summary>
    /// The getter returns null for an absent key.
    /// </summary>
    public JToken this[string key]
    {
        get { return m_clientdata[key]; }
        // Writes only the client view. On LandeTro the next Save() sends the key if its text
        // differs from the server set.
        set { m_clientdata[key] = value; }
    }

}

/// <summary>
/// Holds one URL template, chosen once from the bucket scope at construction. Each call fills it
/// with the server URL, app id, bucket name and the object's Id, so the object needs an Id before
/// any body call.
/// </summary>
public class CloudObjectBody
{
    private string m_url;
    public CloudObjectBody(CloudObject obj)
    {
        BelongObject = obj;
        switch (obj.BelongBucket.Scope)
        {
            case BucketScope.Application:
                m_url = "{0}/api/apps/{1}/buckets/{2}/objects/{3}/body";
                break;
            case BucketScope.Group:
                m_url = "{0}/api/apps/{1}/groups/{2}/buckets/{3}/{4}/objects/{5}/body";
                break;
            case BucketScope.User:
                m_url = "{0}/api/apps/{1}/users/me/buckets/{2}/objects/{3}/body";
                break;
        }
    }

    public CloudObject BelongObject { get; private set; }

    public void BreakpointUpload()
    {
    }

    /// <summary>
    /// The callback is invoked without a null check. On success it receives the reply as text, and
    /// on failure it gets null for both the object and the text.
    /// </summary>
    public void DownLoadText(Action<CloudObject, string, CloudRequestState> callback)
    {
        string url = string.Format(m_url, BelongObject.BelongBucket.HeadPars.Url, BelongObject.BelongBucket.HeadPars.AppId, BelongObject.BelongBucket.Name, BelongObject.Id);
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, (req, resp) =>
        {
            try
            {
                CloudRequestState state = new CloudRequestState(req, resp);
                if (state.State == HTTPRequestStates.Finished && state.ResponseSuccess)
                {
                    callback(BelongObject, resp.DataAsText,state);
                    CloudRequestState.OnSuccess(req);
                }
                else
                {
                    callback(null, null,state);
                }
            }
            catch(Exception ex)
            {
                CloudLog.LogError(ex);
                CloudRequestState.OnError(req);
            }
        }
        );
        HeadLoader.Instance.SetDownLoadHead(request, BelongObject.BelongBucket.HeadPars);
        HTTPManager.SendRequest(request);
    }

    /// <summary>
    /// Same flow as DownLoadText, except that the response decodes the reply into a Texture2D.
    /// </summary>
    public void DownLoadImg(Action<CloudObject, Texture2D, CloudRequestState> callback)
    {
        string url = string.Format(m_url, BelongObject.BelongBucket.HeadPars.Url, BelongObject.BelongBucket.HeadPars.AppId, BelongObject.BelongBucket.Name, BelongObject.Id);
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, (req, resp) =>
        {
            try
            {
                CloudRequestState state = new CloudRequestState(req, resp);
                if (state.State == HTTPRequestStates.Finished && state.ResponseSuccess)
                {
                    callback(BelongObject, resp.DataAsTexture2D,state);
                    CloudRequestState.OnSuccess(req);
                }
                else
                {
                    callback(null, null,state);
                }
            }
            catch(Exception ex)
            {
                CloudLog.LogError(ex);
                CloudRequestState.OnError(req);
            }
        }
        );
        HeadLoader.Instance.SetDownLoadHead(request, BelongObject.BelongBucket.HeadPars);
        HTTPManager.SendRequest(request);
    }

    /// <summary>
    /// The PUT replaces the body with the bytes exactly as given. Content headers come from
    /// SetUploadLoadImgHead.
    /// </summary>
    public void UploadImgBody(byte[] imgData, Action<CloudObject, CloudRequestState> callback)
    {
        string url = string.Format(m_url, BelongObject.BelongBucket.HeadPars.Url, BelongObject.BelongBucket.HeadPars.AppId, BelongObject.BelongBucket.Name, BelongObject.Id);
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Put, (req, resp) =>
        {
            try
            {
                CloudRequestState state = new CloudRequestState(req, resp);
                if (state.State == HTTPRequestStates.Finished && state.ResponseSuccess)
                {
                    callback(BelongObject, state);
                    CloudRequestState.OnSuccess(req);
                }
                else
                {
                    callback(null, state);
                }
            }
            catch(Exception ex)
            {
                CloudLog.LogError(ex);
                CloudRequestState.OnError(req);
            }
        }
        );
        HeadLoader.Instance.SetUploadLoadImgHead(request, BelongObject.BelongBucket.HeadPars);
        request.RawData = imgData;
        HTTPManager.SendRequest(request);
    }

    /// <summary>
    /// Same as UploadImgBody, with the text encoded as UTF-8 and headers from
    /// SetUploadLoadTextHead.
    /// </summary>
    public void UploadTextBody(string data, Action<CloudObject, CloudRequestState> callback)
    {
        string url = string.Format(m_url, BelongObject.BelongBucket.HeadPars.Url, BelongObject.BelongBucket.HeadPars.AppId, BelongObject.BelongBucket.Name, BelongObject.Id);
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Put, (req, resp) =>
        {
            try
            {
                CloudRequestState state = new CloudRequestState(req, resp);
                if (state.State == HTTPRequestStates.Finished && state.ResponseSuccess)
                {
                    callback(BelongObject, state);
                    CloudRequestState.OnSuccess(req);
                }
                else
                {
                    callback(null, state);
                }
            }
            catch(Exception ex)
            {
                CloudLog.LogError(ex);
                CloudRequestState.OnError(req);
            }
        }
        );
        HeadLoader.Instance.SetUploadLoadTextHead(request, BelongObject.BelongBucket.HeadPars);
        request.RawData = System.Text.Encoding.UTF8.GetBytes(data);
        HTTPManager.SendRequest(request);
    }

    /// <summary>
    /// Posts to the body URL plus "/publish" with an expiresAt fifty years after the local current
    /// time, given in DateTime ticks. The callback gets the reply's url field, or null when the
    /// request fails or the field is missing.
    /// </summary>
    public void Publish(Action<string> callback)
    {
        string url = string.Format(m_url+ "/publish", BelongObject.BelongBucket.HeadPars.Url, BelongObject.BelongBucket.HeadPars.AppId, BelongObject.BelongBucket.Name, BelongObject.Id);
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Post, (req, resp) =>
        {
            try
            {
                CloudRequestState state = new CloudRequestState(req, resp);
                if (state.State == HTTPRequestStates.Finished && state.ResponseSuccess)
                {
                    JObject data = JObject.Parse(resp.DataAsText);
                    if (data.Has("url"))
                    {
                        callback(data["url"].ToString());
                        CloudRequestState.OnSuccess(req);
                    }
                    else
                    {
                        callback(null);
                    }
                }
                else
                {
                    callback(null);
                }
            }
            catch(Exception ex)
            {
                CloudLog.LogError(ex);
                CloudRequestState.OnError(req);
            }
        }
        );
        HeadLoader.Instance.SetPublishHead(request, BelongObject.BelongBucket.HeadPars);
        JObject paras = new JObject();
        paras["expiresAt"] = System.DateTime.Now.AddYears(50).Ticks;
        request.RawData = System.Text.Encoding.UTF8.GetBytes(paras.ToString());
        HTTPManager.SendRequest(request);
    }

}
