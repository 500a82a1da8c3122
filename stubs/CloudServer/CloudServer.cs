// Stand-in for the game's cloud save server (a Kii-style REST back end): answers on 127.0.0.1 the requests of the game's CloudObject and CloudServerCodeEntry, keeping its users and objects in a file between runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace StandIn.Cloud
{
    public static class CloudServer
    {
        private static HttpListener m_listener;
        // Keyed by bucket path + "/" + object id; user buckets are "users/{userId}/{bucket}".
        private static Dictionary<string, JObject> m_objects;
        private static Dictionary<string, string> m_tokenUsers;
        private static Dictionary<string, string> m_socialUsers;
        private static string m_file;

        // Test hook: saves the server holds when it starts, by a returning player's key (a stored
        // token or a social account id): each makes a player known by that key whose "UserData"
        // record has these fields (JSON text).
        public static readonly Dictionary<string, string> TestSaves = new Dictionary<string, string>();

        // Test hook: while true, every request is answered 503 (server unavailable).
        public static bool TestDown;

        /// <summary>
        /// Starts the server on http://127.0.0.1:port/ with the users and objects of earlier runs kept in
        /// file (none without one), and TestSaves; requests are answered one at a time on a thread of its
        /// own. While another run on the machine holds the port, waits for it (up to a minute).
        /// </summary>
        public static void Start(int port, string file = null)
        {
            m_file = file;
            m_objects = new Dictionary<string, JObject>();
            m_tokenUsers = new Dictionary<string, string>();
            m_socialUsers = new Dictionary<string, string>();
            if (file != null && File.Exists(file))
            {
                JObject kept = JObject.Parse(File.ReadAllText(file));
                m_objects = kept["objects"].ToObject<Dictionary<string, JObject>>();
                m_tokenUsers = kept["tokens"].ToObject<Dictionary<string, string>>();
                m_socialUsers = kept["social"].ToObject<Dictionary<string, string>>();
            }
            foreach (KeyValuePair<string, string> save in TestSaves)
            {
                string user = Guid.NewGuid().ToString("N");
                m_socialUsers[save.Key] = user;
                m_tokenUsers[save.Key] = user;
                Save("users/" + user + "/UserData/" + user, user, user, JObject.Parse(save.Value));
            }
            for (int tries = 1; ; tries++)
            {
                m_listener = new HttpListener();
                m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                try
                {
                    m_listener.Start();
                    break;
                }
                catch (HttpListenerException) when (tries < 600)
                {
                    m_listener.Close();
                    Thread.Sleep(100);
                }
            }
            HttpListener listener = m_listener;
            Task.Run(() => Serve(listener));
        }

        public static void Stop()
        {
            m_listener.Close();
            m_listener = null;
        }

        private static void Serve(HttpListener listener)
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    // Stopped.
                    return;
                }
                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Reply(context, 500, Error(e.Message));
                }
            }
        }

        // Paths: /api/apps/{app}/server-code/versions/current/{point},
        // /api/apps/{app}/[users/me/]buckets/{bucket}/objects[/{id}]
        private static void Answer(HttpListenerContext context)
        {
            if (TestDown)
            {
                Reply(context, 503, Error("SERVICE_UNAVAILABLE"));
                return;
            }
            HttpListenerRequest request = context.Request;
            string[] parts = request.Url.AbsolutePath.Trim('/').Split('/');
            string method = request.Headers["X-HTTP-Method-Override"] ?? request.HttpMethod;
            string user = UserOf(request);
            MemoryStream input = new MemoryStream();
            request.InputStream.CopyTo(input);
            byte[] data = input.ToArray();

            int i = 3;
            string bucket;
            if (parts[i] == "server-code")
            {
                ServerCode(context, parts[i + 3], user, data);
                return;
            }
            if (parts[i] == "users" && parts[i + 1] == "me")
            {
                if (user == null)
                {
                    Reply(context, 401, Error("UNAUTHORIZED"));
                    return;
                }
                bucket = "users/" + user + "/" + parts[i + 3];
                i += 4;
            }
            else if (parts[i] == "buckets")
            {
                bucket = parts[i + 1];
                i += 2;
            }
            else
            {
                Reply(context, 404, Error("NOT_FOUND"));
                return;
            }

            // parts[i] is "objects".
            if (parts.Length == i + 1 && method == "POST")
            {
                // Create; "coverid" asks for the signed-in user's id as the object id.
                JObject fields = Parse(data);
                string id = fields.Remove("coverid") ? user : Guid.NewGuid().ToString("N");
                JObject created = Save(bucket + "/" + id, id, user, fields);
                Reply(context, 201, new JObject { ["objectID"] = id, ["createdAt"] = created["_created"], ["modifiedAt"] = created["_modified"] });
                return;
            }
            string key = bucket + "/" + parts[i + 1];
            JObject stored;
            m_objects.TryGetValue(key, out stored);
            if (stored == null)
            {
                Reply(context, 404, Error("OBJECT_NOT_FOUND"));
                return;
            }
            if (parts.Length == i + 2)
            {
                switch (method)
                {
                    case "GET":
                        Reply(context, 200, stored);
                        return;
                    case "PATCH":
                        // The stored object, which CloudObject.Save takes as its last-known server copy.
                        Reply(context, 200, Save(key, null, user, Parse(data)));
                        return;
                }
            }
            Reply(context, 404, Error("NOT_FOUND"));
        }

        /// <summary>
        /// "login": the player named by the request's token, the one bound to paras.socialId
        /// (binding it on first use), or a new player; answers a fresh token and the user id.
        /// </summary>
        private static void ServerCode(HttpListenerContext context, string point, string user, byte[] data)
        {
            if (point != "login")
            {
                Reply(context, 404, Error("ENDPOINT_NOT_FOUND"));
                return;
            }
            string socialId = (string)Parse(data)["socialId"];
            string bound;
            if (socialId != null && m_socialUsers.TryGetValue(socialId, out bound))
            {
                user = bound;
            }
            if (user == null)
            {
                user = Guid.NewGuid().ToString("N");
            }
            if (socialId != null)
            {
                m_socialUsers[socialId] = user;
            }
            string token = Guid.NewGuid().ToString("N");
            m_tokenUsers[token] = user;
            Keep();
            Reply(context, 200, new JObject { ["userId"] = user, ["token"] = token });
        }

        // Creates the object when missing, then merges the fields in and stamps it.
        private static JObject Save(string key, string id, string owner, JObject fields)
        {
            JObject stored;
            if (!m_objects.TryGetValue(key, out stored))
            {
                stored = new JObject { ["_id"] = id, ["_owner"] = owner, ["_created"] = Now(), ["_version"] = 0 };
                m_objects[key] = stored;
            }
            foreach (KeyValuePair<string, JToken> field in fields)
            {
                stored[field.Key] = field.Value;
            }
            stored["_modified"] = Now();
            stored["_version"] = (int)stored["_version"] + 1;
            Keep();
            return stored;
        }

        // Writes the users and objects to the file for the next run.
        private static void Keep()
        {
            if (m_file != null)
            {
                File.WriteAllText(m_file, new JObject { ["tokens"] = JObject.FromObject(m_tokenUsers), ["social"] = JObject.FromObject(m_socialUsers),
                    ["objects"] = JObject.FromObject(m_objects) }.ToString());
            }
        }

        private static string UserOf(HttpListenerRequest request)
        {
            string auth = request.Headers["Authorization"];
            string user = null;
            if (auth != null && auth.StartsWith("Bearer "))
            {
                m_tokenUsers.TryGetValue(auth.Substring("Bearer ".Length), out user);
            }
            return user;
        }

        private static JObject Parse(byte[] data)
        {
            return data.Length == 0 ? new JObject() : JObject.Parse(Encoding.UTF8.GetString(data));
        }

        private static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        private static JObject Error(string code)
        {
            return new JObject { ["errorCode"] = code };
        }

        private static void Reply(HttpListenerContext context, int status, JObject json)
        {
            byte[] data = Encoding.UTF8.GetBytes(json.ToString());
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }
    }
}
