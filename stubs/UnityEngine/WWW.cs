// Stand-in for the Unity engine (UnityEngine): WWW, an HTTP GET run in the background with HttpClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        // Set by the host to send the game's URLs elsewhere (e.g. a server on this machine); the
        // game's own URL stays in url.
        public static Func<string, string> urlRewrite;
        static readonly HttpClient client = new HttpClient();

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        string err;
        byte[] data = new byte[0];
        long received, total = -1;

        public string url { get; }

        public WWW(string url)
        {
            this.url = url;
            string target = urlRewrite != null ? urlRewrite(url) : url;
            Task t = Task.Run(() => Fetch(target));
            lock (pending) pending.Add(t);
        }

        static readonly List<Task> pending = new List<Task>();

        // For the host: waits (up to timeout) for the requests in flight, so that a run does not
        // depend on how fast frames go by.
        public static void WaitPending(TimeSpan timeout)
        {
            Task[] list;
            lock (pending) { list = pending.ToArray(); pending.Clear(); }
            if (list.Length > 0) Task.WaitAll(list, timeout);
        }

        async Task Fetch(string target)
        {
            try
            {
                Uri uri = new Uri(target);
                if (uri.IsFile)
                {
                    data = File.ReadAllBytes(uri.LocalPath);
                    Interlocked.Exchange(ref received, data.Length);
                    return;
                }
                using (HttpResponseMessage resp = await client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                {
                    total = resp.Content.Headers.ContentLength ?? -1;
                    using (Stream s = await resp.Content.ReadAsStreamAsync(cancel.Token))
                    using (MemoryStream m = new MemoryStream())
                    {
                        byte[] buf = new byte[16384];
                        int n;
                        while ((n = await s.ReadAsync(buf, 0, buf.Length, cancel.Token)) > 0)
                        {
                            m.Write(buf, 0, n);
                            Interlocked.Add(ref received, n);
                        }
                        data = m.ToArray();
                    }
                    if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (OperationCanceledException) { err = "Aborted"; }
            catch (Exception e) { err = e.InnerException != null ? e.InnerException.Message : e.Message; }
            finally { done = true; }
        }

        public bool isDone { get { return done; } }
        public string error { get { return done ? err : null; } }
        public int bytesDownloaded { get { return (int)Interlocked.Read(ref received); } }
        public float progress
        {
            get
            {
                if (done) return 1f;
                long t = total;
                return t > 0 ? Math.Min(1f, (float)Interlocked.Read(ref received) / t) : 0f;
            }
        }
        public byte[] bytes
        {
            get
            {
                if (!done) { Debug.LogError("WWW is not ready downloading yet"); return new byte[0]; }
                return data;
            }
        }
        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                // The text is always decoded as UTF-8 after dropping a leading UTF-8 byte-order
                // mark, whatever charset the response headers name; Unity's WWW takes the encoding
                // from the Content-Type charset.
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        public void Dispose()
        {
            if (!done) cancel.Cancel();
        }
    }
}
