// Part of the Unity engine stand-in: WWW and WWWForm doing real HTTP through HttpClient.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
        }
    }

    // GET, or a form POST (application/x-www-form-urlencoded). As a yield instruction it waits until
    // the request is complete; the first check blocks up to 15 s, so a frame sees the answer at once.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly Dictionary<string, HttpClient> clients = new Dictionary<string, HttpClient>();

        readonly Task task;
        readonly string requestUrl;
        string errorText;
        string responseText = "";
        byte[] responseBytes = new byte[0];

        public WWW(string url)
        {
            requestUrl = url;
            task = Run(client => client.GetAsync(url));
        }

        public WWW(string url, WWWForm form)
        {
            requestUrl = url;
            task = Run(client => client.PostAsync(url, new FormUrlEncodedContent(form.fields)));
        }

        public bool isDone
        {
            get { return task.IsCompleted; }
        }

        public string error
        {
            get { return isDone ? errorText : null; }
        }

        public string text
        {
            get { return isDone ? responseText : ""; }
        }

        public override bool keepWaiting
        {
            get
            {
                if (!task.IsCompleted)
                {
                    task.Wait(TimeSpan.FromSeconds(15));
                }
                return !task.IsCompleted;
            }
        }

        public void Dispose()
        {
        }

        static HttpClient Client()
        {
            string proxy = EngineHost.HttpProxy ?? "";
            lock (clients)
            {
                HttpClient client;
                if (!clients.TryGetValue(proxy, out client))
                {
                    HttpClientHandler handler = new HttpClientHandler();
                    if (proxy != "")
                    {
                        handler.Proxy = new WebProxy(proxy);
                        handler.UseProxy = true;
                    }
                    client = new HttpClient(handler);
                    client.Timeout = TimeSpan.FromSeconds(30);
                    clients[proxy] = client;
                }
                return client;
            }
        }

        Task Run(Func<HttpClient, Task<HttpResponseMessage>> send)
        {
            HttpClient client = Client();
            return Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await send(client))
                    {
                        byte[] body = await response.Content.ReadAsByteArrayAsync();
                        responseBytes = body;
                        // This is always UTF-8 here. Unity's WWW takes the charset from the
                        // Content-Type header when there is one.
                        responseText = Encoding.UTF8.GetString(body);
                        if (!response.IsSuccessStatusCode)
                        {
                            errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
                catch (Exception e)
                {
                    errorText = e.Message;
                }
            });
        }
    }
}
