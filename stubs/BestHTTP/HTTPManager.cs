// Stand-in for BestHTTP's HTTPManager: sends requests and delivers their answers in the player loop.
using System.Collections.Generic;
using UnityEngine;

namespace BestHTTP
{
    public static class HTTPManager
    {
        private static readonly List<HTTPRequest> m_running = new List<HTTPRequest>();
        private static HTTPUpdateDelegator m_delegator;

        public static HTTPRequest SendRequest(HTTPRequest request)
        {
            if (m_delegator == null)
            {
                GameObject go = new GameObject("HTTPUpdateDelegator");
                go.hideFlags = HideFlags.HideAndDontSave;
                Object.DontDestroyOnLoad(go);
                m_delegator = go.AddComponent<HTTPUpdateDelegator>();
            }
            request.Start();
            m_running.Add(request);
            return request;
        }

        // The game is single-threaded: callbacks run here, in the player loop, in send order.
        internal static void OnUpdate()
        {
            foreach (HTTPRequest request in m_running.ToArray())
            {
                m_running.Remove(request);
                request.Deliver();
            }
        }
    }

    // The hidden component whose Update delivers finished requests.
    public class HTTPUpdateDelegator : MonoBehaviour
    {
        private void Update()
        {
            HTTPManager.OnUpdate();
        }
    }
}
