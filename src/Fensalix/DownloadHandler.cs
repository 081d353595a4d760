using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public delegate void OnDownloadTaskCompleteListener(DownloadOperation task);
public delegate void OnDownloadTaskFailListener(DownloadOperation task);
public delegate void OnDownloadTaskProgressListener(DownloadOperation task);

public class DownloadResponse
{
    public byte[] Data { get; internal set; }
}

// One request: its progress listener is called each frame while it runs, then exactly one of
// complete (Response.Data holds the body) or fail. A failed request is tried again up to
// retry more times.
public class DownloadOperation
{
    internal readonly string url;
    internal readonly OnDownloadTaskCompleteListener complete;
    internal readonly OnDownloadTaskFailListener fail;
    internal readonly OnDownloadTaskProgressListener progress;
    internal readonly int retry;

    public DownloadOperation(string url, OnDownloadTaskCompleteListener complete, OnDownloadTaskFailListener fail, OnDownloadTaskProgressListener progress, int retry = 0)
    {
        this.url = url;
        this.complete = complete;
        this.fail = fail;
        this.progress = progress;
        this.retry = retry;
    }

    public DownloadResponse Response { get; internal set; }
}

// The studio's downloader (not UnityEngine.Networking.DownloadHandler): requests go through the
// engine's WWW. Get starts a request at once; addDownloadTask queues it, and the queue runs
// one request at a time in order.
public class DownloadHandler : MonoBehaviour
{
    static DownloadHandler instance;

    readonly Queue<DownloadOperation> queue = new Queue<DownloadOperation>();
    bool queueRunning;

    public static DownloadHandler Instance
    {
        get
        {
            if (instance == null)
            {
                var go = new GameObject("DownloadHandler");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<DownloadHandler>();
            }
            return instance;
        }
    }

    public void Get(DownloadOperation task)
    {
        StartCoroutine(Run(task, false));
    }

    public void addDownloadTask(DownloadOperation task)
    {
        queue.Enqueue(task);
        if (!queueRunning)
            RunNext();
    }

    void RunNext()
    {
        queueRunning = queue.Count > 0;
        if (queueRunning)
            StartCoroutine(Run(queue.Dequeue(), true));
    }

    IEnumerator Run(DownloadOperation task, bool queued)
    {
        string error = null;
        for (int attempt = 0; attempt <= task.retry; attempt++)
        {
            var www = new WWW(task.url);
            while (!www.isDone)
            {
                task.progress(task);
                yield return null;
            }
            error = www.error;
            if (string.IsNullOrEmpty(error))
            {
                task.Response = new DownloadResponse { Data = www.bytes };
                break;
            }
        }
        // The queue moves on before the listener runs, so a listener that throws does not stop it.
        if (queued)
            RunNext();
        if (task.Response != null)
            task.complete(task);
        else
        {
            Debug.LogWarningFormat("Download failed: {0} ({1})", task.url, error);
            task.fail(task);
        }
    }
}
