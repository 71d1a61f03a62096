// Stand-in for Unity's WWW: a real HTTP GET on a background task, through the proxy the standard
// http_proxy variable names (read for each request); `yield return www` waits until it is done.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable, IYieldWait
    {
        static readonly TimeSpan timeout = TimeSpan.FromSeconds(30);
        // One client per proxy setting, so a proxy set after the first request is honoured.
        static readonly Dictionary<string, HttpClient> clients = new Dictionary<string, HttpClient>();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        readonly Task request;
        volatile bool done;
        byte[] data;
        string failure;

        public string url { get; private set; }

        public WWW(string url)
        {
            this.url = url;
            HttpClient client = Client(Environment.GetEnvironmentVariable("http_proxy") ?? "");
            request = Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await client.GetAsync(url, cancel.Token))
                    {
                        data = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                        if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e) { failure = e.Message; data = data ?? new byte[0]; }
                finally { done = true; }
            });
        }

        static HttpClient Client(string proxy)
        {
            if (!clients.TryGetValue(proxy, out HttpClient client))
                clients[proxy] = client = new HttpClient(new HttpClientHandler { UseProxy = proxy != "", Proxy = proxy != "" ? new WebProxy(proxy) : null }) { Timeout = timeout };
            return client;
        }

        public bool isDone { get { return done; } }
        // Frames run far faster than real time: the player loop's check waits (bounded) for the request.
        public bool keepWaiting { get { request.Wait(timeout); return !done; } }
        public float progress { get { return done ? 1f : 0f; } }
        public string error { get { return done ? failure : null; } }
        public byte[] bytes { get { Ready(); return data; } }
        public string text
        {
            get
            {
                Ready();
                int bom = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, bom, data.Length - bom);
            }
        }

        void Ready() { if (!done) throw new InvalidOperationException("WWW is not ready downloading yet"); }

        public void Dispose() { cancel.Cancel(); }
    }
}
