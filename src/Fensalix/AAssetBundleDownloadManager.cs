using System;
using System.Collections.Generic;
using UnityEngine;

// Downloads a set of asset bundles one after another through the DownloadHandler queue,
// reporting progress ("done/total" and 0..1) after each and the finish (with the bundle URL)
// once every one has ended, also when there are none. A downloaded bundle is kept under bundles/,
// and a bundle that fails is taken from there; one that was never kept is left out.
public class AAssetBundleDownloadManager
{
    static AAssetBundleDownloadManager instance;

    public event Action<string, float> OnAssetBundleDownloadProgessEvent;
    public event Action<string> OnAssetBundleDownloadFinishedEvent;

    public static AAssetBundleDownloadManager Instance
    {
        get { return instance ?? (instance = new AAssetBundleDownloadManager()); }
    }

    internal void Download(IList<string> names, string bundleUrl, Action<string, byte[]> loaded)
    {
        int done = 0;
        Action next = () =>
        {
            if (names.Count > 0)
            {
                done++;
                if (OnAssetBundleDownloadProgessEvent != null)
                    OnAssetBundleDownloadProgessEvent(string.Format("{0}/{1}", done, names.Count), (float)done / names.Count);
            }
            if (done == names.Count && OnAssetBundleDownloadFinishedEvent != null)
                OnAssetBundleDownloadFinishedEvent(bundleUrl);
        };
        if (names.Count == 0)
            next();
        var files = FileUtils.Instance;
        files.createDirectory("bundles");
        foreach (string name in names)
        {
            string bundle = name, kept = files.getInternalPath() + "bundles/" + name;
            DownloadHandler.Instance.addDownloadTask(new DownloadOperation(bundleUrl + bundle,
                task => { files.writeBytes(task.Response.Data, "bundles/" + bundle, string.Empty); loaded(bundle, task.Response.Data); next(); },
                task => { if (files.isFileExist(kept)) loaded(bundle, files.getFileData(kept)); next(); },
                task => { }));
        }
    }
}
