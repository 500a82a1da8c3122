// Stand-in for BestHTTP's HTTPRequest: one request, sent through System.Net.Http on a task.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace BestHTTP
{
    public class HTTPRequest
    {
        private static readonly HttpClient m_client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        private readonly Dictionary<string, string> m_headers = new Dictionary<string, string>();
        private readonly OnRequestFinishedDelegate m_callback;
        private Task m_task;
        private HTTPResponse m_response;
        private HTTPRequestStates m_endState;

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            m_callback = callback;
        }

        public Uri Uri { get; }

        public HTTPMethods MethodType { get; }

        public byte[] RawData { get; set; }

        public HTTPRequestStates State { get; private set; }

        public void SetHeader(string name, string value)
        {
            m_headers[name] = value;
        }

        public HTTPRequest Send()
        {
            return HTTPManager.SendRequest(this);
        }

        internal void Start()
        {
            State = HTTPRequestStates.Processing;
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), Uri);
            if (RawData != null)
            {
                message.Content = new ByteArrayContent(RawData);
            }
            foreach (KeyValuePair<string, string> header in m_headers)
            {
                // Content-Type and the like belong to the body's headers.
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                {
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            m_task = Task.Run(() => Run(message));
        }

        private async Task Run(HttpRequestMessage message)
        {
            try
            {
                using (HttpResponseMessage response = await m_client.SendAsync(message))
                {
                    byte[] data = await response.Content.ReadAsByteArrayAsync();
                    m_response = new HTTPResponse((int)response.StatusCode, response.ReasonPhrase, data);
                    m_endState = HTTPRequestStates.Finished;
                }
            }
            catch (TaskCanceledException)
            {
                // Every timeout ends as TimedOut here, while BestHTTP gives ConnectionTimedOut
                // when connecting takes too long.
                m_endState = HTTPRequestStates.TimedOut;
            }
            catch (Exception)
            {
                m_endState = HTTPRequestStates.Error;
            }
        }

        // Called on the main thread: waits for the answer, then runs the callback.
        internal void Deliver()
        {
            // BestHTTP runs the callback only once the request is done; this stub instead blocks
            // the main thread here, on the first update after sending, until the answer comes.
            m_task.Wait();
            State = m_endState;
            m_callback(this, m_response);
        }
    }
}
