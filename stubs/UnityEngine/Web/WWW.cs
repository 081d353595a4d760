// Stand-in for the Unity engine: WWW and WWWForm, real over HTTP and file:// (WebTransfer.cs);
// a WWW is a yield instruction that waits for the transfer's end.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly WebTransfer m_Transfer;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Transfer = new WebTransfer { url = url, method = postData == null ? "GET" : "POST", body = postData };
            if (postData != null) m_Transfer.headers["Content-Type"] = "application/x-www-form-urlencoded";
            foreach (var h in headers ?? new Dictionary<string, string>()) m_Transfer.headers[h.Key] = h.Value;
            m_Transfer.Start();
        }

        public override bool keepWaiting { get { return !isDone; } }
        public string url { get { return m_Transfer.url; } }
        public bool isDone { get { return m_Transfer.done; } }
        public float progress { get { return m_Transfer.progress; } }
        public string error { get { return isDone ? m_Transfer.error : null; } }
        public byte[] bytes { get { return isDone ? m_Transfer.data : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public Dictionary<string, string> responseHeaders { get { return m_Transfer.responseHeaders; } }
        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
        public AssetBundle assetBundle { get { return AssetBundle.LoadFromMemory(bytes); } }
        /// <summary>
        /// Dispose only sets the aborted flag, which the transfer checks between reads of the
        /// response body, so the transfer still finishes and isDone still turns true at the next
        /// frame; in Unity, disposing a WWW that is still downloading cancels the download.
        /// </summary>
        public void Dispose() { m_Transfer.aborted = true; }
    }

    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, byte[]>> m_Fields = new List<KeyValuePair<string, byte[]>>();
        readonly List<string> m_Files = new List<string>();
        readonly string m_Boundary = "standin-" + Guid.NewGuid().ToString("N");

        public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, byte[]>(fieldName, Encoding.UTF8.GetBytes(value ?? ""))); m_Files.Add(null); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            m_Fields.Add(new KeyValuePair<string, byte[]>(fieldName, contents));
            m_Files.Add((fileName ?? fieldName + ".dat") + "\n" + (mimeType ?? "application/octet-stream"));
        }

        bool Multipart { get { return m_Files.Any(f => f != null); } }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", Multipart ? "multipart/form-data; boundary=" + m_Boundary : "application/x-www-form-urlencoded" } }; }
        }

        public byte[] data
        {
            get
            {
                if (!Multipart)
                    return Encoding.UTF8.GetBytes(string.Join("&", m_Fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(f.Value)))));
                var ms = new MemoryStream();
                Action<string> w = s => { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); };
                for (int i = 0; i < m_Fields.Count; i++)
                {
                    w("--" + m_Boundary + "\r\nContent-Disposition: form-data; name=\"" + m_Fields[i].Key + "\"");
                    var file = m_Files[i] == null ? null : m_Files[i].Split('\n');
                    w(file == null ? "\r\n\r\n" : "; filename=\"" + file[0] + "\"\r\nContent-Type: " + file[1] + "\r\n\r\n");
                    ms.Write(m_Fields[i].Value, 0, m_Fields[i].Value.Length);
                    w("\r\n");
                }
                w("--" + m_Boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }
}
