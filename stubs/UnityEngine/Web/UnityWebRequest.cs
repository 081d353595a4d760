// Stand-in for the Unity engine: UnityWebRequest with its download and upload handlers, real over HTTP and
// file:// (WebTransfer.cs); SendWebRequest gives an AsyncOperation that a coroutine can wait for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

        WebTransfer m_Transfer;
        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();

        public UnityWebRequest(string url, string method) : this(url, method, null, null) { }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null); }
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var r = new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(formData.data));
            foreach (var h in formData.headers) r.SetRequestHeader(h.Key, h.Value);
            return r;
        }
        // As in Unity, the string is URL-encoded and sent as a form body.
        public static UnityWebRequest Post(string uri, string postData)
        {
            var up = new UploadHandlerRaw(Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData ?? ""))) { contentType = "application/x-www-form-urlencoded" };
            return new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), up);
        }

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        /// <summary>
        /// Headers set after SendWebRequest have no effect, since they are copied only when the
        /// request is sent; Unity throws InvalidOperationException once a request has been sent.
        /// </summary>
        public void SetRequestHeader(string name, string value) { m_Headers[name] = value; }
        public string GetResponseHeader(string name)
        {
            if (m_Transfer == null) return null;
            foreach (var h in m_Transfer.responseHeaders) if (h.Key.Equals(name, StringComparison.OrdinalIgnoreCase)) return h.Value;
            return null;
        }
        public Dictionary<string, string> GetResponseHeaders() { return m_Transfer == null ? null : m_Transfer.responseHeaders; }

        /// <summary>
        /// A second call starts a fresh transfer here; Unity throws InvalidOperationException when
        /// a request is sent twice.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            m_Transfer = new WebTransfer { url = url, method = method, timeout = timeout, body = uploadHandler == null ? null : uploadHandler.data };
            if (uploadHandler != null && uploadHandler.contentType != null) m_Transfer.headers["Content-Type"] = uploadHandler.contentType;
            foreach (var h in m_Headers) m_Transfer.headers[h.Key] = h.Value;
            m_Transfer.onDone = () =>
            {
                if (downloadHandler != null && !isNetworkError) downloadHandler.Receive(m_Transfer.data);
                op.Complete();
            };
            m_Transfer.Start();
            return op;
        }

        public bool isDone { get { return m_Transfer != null && m_Transfer.done; } }
        public long responseCode { get { return isDone ? m_Transfer.status : 0; } }
        public bool isNetworkError { get { return isDone && m_Transfer.status == 0; } }
        public bool isHttpError { get { return responseCode >= 400; } }
        public Result result { get { return !isDone ? Result.InProgress : isNetworkError ? Result.ConnectionError : isHttpError ? Result.ProtocolError : Result.Success; } }
        public string error
        {
            get
            {
                if (isNetworkError) return m_Transfer.error;
                return isHttpError ? "HTTP/1.1 " + m_Transfer.error : null;
            }
        }
        public float downloadProgress { get { return m_Transfer == null ? 0f : m_Transfer.progress; } }
        /// <summary>
        /// Stays 0 until the transfer ends; Unity's counts the bytes as they arrive.
        /// </summary>
        public ulong downloadedBytes { get { return isDone ? (ulong)m_Transfer.data.Length : 0; } }
        /// <summary>
        /// Also acts on a finished request, turning a Success into a ConnectionError; Unity's Abort
        /// has no effect once the request is done.
        /// </summary>
        public void Abort() { if (m_Transfer != null) { m_Transfer.aborted = true; m_Transfer.error = "Request aborted"; m_Transfer.status = 0; } }
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override float progress { get { return webRequest.downloadProgress; } }
    }

    public class DownloadHandler : IDisposable
    {
        byte[] m_Data;
        public bool isDone { get; private set; }
        public byte[] data { get { return m_Data; } }
        /// <summary>
        /// Always decodes UTF-8 here; Unity's takes the charset from the Content-Type header when
        /// there is one.
        /// </summary>
        public string text { get { return m_Data == null ? null : Encoding.UTF8.GetString(m_Data); } }
        internal virtual void Receive(byte[] bytes) { m_Data = bytes; isDone = true; }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }
        internal override void Receive(byte[] bytes) { base.Receive(bytes); texture = new Texture2D(2, 2); texture.LoadImage(bytes); }
        public static Texture2D GetContent(UnityWebRequest www) { return ((DownloadHandlerTexture)www.downloadHandler).texture; }
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        /// <summary>
        /// The url, version and crc are ignored, so no CRC check or caching happens, unlike Unity.
        /// </summary>
        public DownloadHandlerAssetBundle(string url, uint crc) { }
        public DownloadHandlerAssetBundle(string url, uint version, uint crc) { }
        public AssetBundle assetBundle { get; private set; }
        internal override void Receive(byte[] bytes) { base.Receive(bytes); assetBundle = AssetBundle.LoadFromMemory(bytes); }
        public static AssetBundle GetContent(UnityWebRequest www) { return ((DownloadHandlerAssetBundle)www.downloadHandler).assetBundle; }
    }

    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string m_Path;
        public DownloadHandlerFile(string path) { m_Path = path; }
        internal override void Receive(byte[] bytes)
        {
            base.Receive(bytes);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(m_Path)));
            File.WriteAllBytes(m_Path, bytes);
        }
    }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) { return new UnityWebRequest(uri, "GET", new DownloadHandlerTexture(), null); }
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri, uint crc = 0) { return new UnityWebRequest(uri, "GET", new DownloadHandlerAssetBundle(uri, crc), null); }
        public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc) { return new UnityWebRequest(uri, "GET", new DownloadHandlerAssetBundle(uri, version, crc), null); }
    }
}
