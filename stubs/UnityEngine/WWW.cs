// Stand-in for the Unity engine: WWW, a real HTTP GET on a background task (env UNITY_WWW_HOST redirects it).
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        /// <summary>
        /// The 30-second timeout comes from this stub's HttpClient; Unity's WWW sets no such limit.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        volatile bool done;
        byte[] data;
        string failure;

        public WWW(string url)
        {
            Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage r = await client.GetAsync(Redirect(url)))
                    {
                        data = await r.Content.ReadAsByteArrayAsync();
                        if (!r.IsSuccessStatusCode) failure = (int)r.StatusCode + " " + r.ReasonPhrase;
                    }
                }
                catch (Exception e) { failure = e.Message; }
                done = true;
            });
        }

        // UNITY_WWW_HOST (e.g. "http://127.0.0.1:8765") replaces the scheme, host and port.
        static Uri Redirect(string url)
        {
            string host = Environment.GetEnvironmentVariable("UNITY_WWW_HOST");
            if (string.IsNullOrEmpty(host)) return new Uri(url);
            Uri h = new Uri(host);
            return new UriBuilder(url) { Scheme = h.Scheme, Host = h.Host, Port = h.Port }.Uri;
        }

        public override bool keepWaiting => !done;
        public string error => done ? failure : null;
        public byte[] bytes => done && data != null ? data : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
    }
}
