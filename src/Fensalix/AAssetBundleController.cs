using System;
using System.Collections.Generic;
using UnityEngine;

// Holds the game's asset bundles. The asset list is plain text, one bundle name a line; the
// bundles are fetched from the bundle URL followed by the name, and names starting with
// "scenes/" are scene bundles, left out when ignoreSceneBundle.
public class AAssetBundleController
{
    // The last asset list and bundle URL, kept in PlayerPrefs for starting offline.
    public class Cache
    {
        public void save(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
            PlayerPrefs.Save();
        }

        public string CacheBuildList
        {
            get { return PlayerPrefs.GetString("CachedBuildList", string.Empty); }
        }

        public string CacheBundleURL
        {
            get { return PlayerPrefs.GetString("CachedBundleURL", string.Empty); }
        }
    }

    static AAssetBundleController instance;

    readonly Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();

    public static AAssetBundleController Instance
    {
        get { return instance ?? (instance = new AAssetBundleController()); }
    }

    public Cache CachedSetting { get; } = new Cache();

    public void loadAssetList(string listJson, string bundleUrl, bool ignoreSceneBundle)
    {
        var names = new List<string>();
        foreach (string line in listJson.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string name = line.Trim();
            if (name.Length > 0 && !(ignoreSceneBundle && name.StartsWith("scenes/")))
                names.Add(name);
        }
        AAssetBundleDownloadManager.Instance.Download(names, bundleUrl, (name, data) => bundles[name] = AssetBundle.LoadFromMemory(data));
    }

    // Null when the bundle or the asset is missing.
    public T GetBundleAsset<T>(string bundle, string asset) where T : UnityEngine.Object
    {
        AssetBundle assetBundle;
        return bundles.TryGetValue(bundle, out assetBundle) ? assetBundle.LoadAsset<T>(asset) : null;
    }

    // The asset and its sub-assets of type T (the sprites of an atlas); none when the bundle is
    // missing.
    public T[] GetBundleAssets<T>(string bundle, string asset) where T : UnityEngine.Object
    {
        AssetBundle assetBundle;
        return bundles.TryGetValue(bundle, out assetBundle) ? assetBundle.LoadAssetWithSubAssets<T>(asset) : new T[0];
    }
}
