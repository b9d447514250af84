// Stand-in for Unity's engine (UnityEngine): WWW fetching http(s):// with HttpClient on a background
// task and file:// from disk; a coroutine may yield it until isDone. Unless EngineHost.Realtime is
// set, frames run faster than the wall clock, so a request is finished (or failed) the first time
// isDone is asked, and game time does not race the network.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        readonly Task fetch;
        volatile bool done;
        byte[] data = new byte[0];
        string failure;

        public WWW(string url)
        {
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                fetch = Task.Run(() => Fetch(url));
            else if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                try { data = File.ReadAllBytes(new Uri(url).LocalPath); }
                catch (Exception e) { failure = "Couldn't open file " + url + ": " + e.Message; }
                done = true;
            }
            else
            {
                failure = "<url> malformed";
                done = true;
            }
        }

        async Task Fetch(string address)
        {
            try
            {
                using (var response = await client.GetAsync(address))
                {
                    data = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e) { failure = e.InnerException != null ? e.InnerException.Message : e.Message; }
            done = true;
        }

        public bool isDone
        {
            get
            {
                if (!done && fetch != null && !EngineHost.Realtime) fetch.Wait(TimeSpan.FromSeconds(25));
                return done;
            }
        }

        public string error { get { return isDone ? failure : null; } }
        public byte[] bytes { get { return isDone ? data : new byte[0]; } }
        public string text { get { return isDone ? Encoding.UTF8.GetString(data) : ""; } }

        // Lets the fetched bytes go, as Unity frees a request.
        public void Dispose() { data = new byte[0]; }
    }
}
