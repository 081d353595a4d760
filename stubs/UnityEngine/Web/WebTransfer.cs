// Stand-in for the Unity engine: the transfer under WWW and UnityWebRequest. Real: HTTP through HttpWebRequest
// on a worker thread and file:// from disk. The next frame waits for the end of the transfers under way (up to
// 10 s of real time), so on the stand-in's clock a transfer lasts one frame.
// Setting UNITY_HOST_MAP ("host=http://127.0.0.1:8080;other.host=http://127.0.0.1:8081/prefix") points each
// host the code names at this machine; a host with no entry fails as it would offline (localhost is reachable).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using UnityEngine.StandIn;

namespace UnityEngine
{
    internal sealed class WebTransfer
    {
        internal const string Offline = "Cannot resolve destination host";
        static readonly List<WebTransfer> s_Pending = new List<WebTransfer>();
        static readonly Dictionary<string, string> s_Hosts = (Environment.GetEnvironmentVariable("UNITY_HOST_MAP") ?? "")
            .Split(';').Select(e => e.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
            .ToDictionary(p => p[0].Trim().ToLowerInvariant(), p => p[1].Trim().TrimEnd('/'));

        public string url, method = "GET";
        public byte[] body;
        public readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        public int timeout;
        public Action onDone;
        volatile bool m_Finished;
        public volatile float progress;
        public bool done, aborted;
        public byte[] data = new byte[0];
        public string error;
        public long status;
        public Dictionary<string, string> responseHeaders = new Dictionary<string, string>();

        static WebTransfer() { Player.BeforeUpdate += Poll; }

        public void Start()
        {
            lock (s_Pending) s_Pending.Add(this);
            ThreadPool.QueueUserWorkItem(_ => { try { Run(); } catch (Exception e) { error = e.Message; } finally { m_Finished = true; } });
        }

        static void Poll()
        {
            WebTransfer[] finished;
            var until = DateTime.UtcNow.AddSeconds(10);
            while (DateTime.UtcNow < until)
            {
                lock (s_Pending) if (s_Pending.All(t => t.m_Finished)) break;
                Thread.Sleep(1);
            }
            lock (s_Pending) { finished = s_Pending.Where(t => t.m_Finished).ToArray(); s_Pending.RemoveAll(t => t.m_Finished); }
            foreach (var t in finished)
            {
                t.done = true;
                t.progress = 1f;
                if (t.onDone != null) Lifecycle.Run(t.onDone);
            }
        }

        // The URL on this machine for the one the code names, or null when its host is unreachable.
        internal static string Map(string url)
        {
            Uri u;
            if (!Uri.TryCreate(url, UriKind.Absolute, out u)) return null;
            if (u.IsFile || u.IsLoopback) return url;
            string target;
            return s_Hosts.TryGetValue(u.Host.ToLowerInvariant(), out target) ? target + u.PathAndQuery : null;
        }

        void Run()
        {
            var target = Map(url);
            if (target == null) { error = Offline; return; }
            var uri = new Uri(target);
            if (uri.IsFile)
            {
                if (File.Exists(uri.LocalPath)) { data = File.ReadAllBytes(uri.LocalPath); status = 200; }
                else error = "Cannot connect to destination host";
                return;
            }
            var req = (HttpWebRequest)WebRequest.Create(uri);
            req.Method = method;
            if (timeout > 0) req.Timeout = timeout * 1000;
            foreach (var h in headers)
            {
                if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) req.ContentType = h.Value;
                else if (h.Key.Equals("User-Agent", StringComparison.OrdinalIgnoreCase)) req.UserAgent = h.Value;
                else if (h.Key.Equals("Accept", StringComparison.OrdinalIgnoreCase)) req.Accept = h.Value;
                else req.Headers[h.Key] = h.Value;
            }
            if (body != null) using (var s = req.GetRequestStream()) s.Write(body, 0, body.Length);
            HttpWebResponse resp;
            try { resp = (HttpWebResponse)req.GetResponse(); }
            catch (WebException e)
            {
                resp = e.Response as HttpWebResponse;
                if (resp == null) { error = e.Status == WebExceptionStatus.Timeout ? "Request timeout" : "Cannot connect to destination host"; return; }
            }
            using (resp)
            {
                status = (long)resp.StatusCode;
                foreach (string k in resp.Headers.Keys) responseHeaders[k] = resp.Headers[k];
                var ms = new MemoryStream();
                using (var s = resp.GetResponseStream())
                {
                    var buf = new byte[16384];
                    for (int n; (n = s.Read(buf, 0, buf.Length)) > 0 && !aborted;)
                    {
                        ms.Write(buf, 0, n);
                        if (resp.ContentLength > 0) progress = (float)ms.Length / resp.ContentLength;
                    }
                }
                data = ms.ToArray();
                if (status >= 400) error = status + " " + resp.StatusDescription;
            }
        }
    }

    public static class Caching
    {
        /// <summary>
        /// This returns a fixed true and deletes nothing, whereas Unity's CleanCache removes the
        /// cached asset bundles and returns whether that worked.
        /// </summary>
        public static bool CleanCache() { return true; }
    }
}
