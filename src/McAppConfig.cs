/*
 * Holds the app settings read from a parsed JSON version document. The constructor takes a
 * platform postfix from getPrefix, reads the per-platform keys built from it plus the shared
 * bundle and web URL keys, and stores them. The read-only properties only return those stored
 * values.
 */
using SimpleJSON;

public class McAppConfig
{
    private float appVersion = 0;

    private string assetPath = string.Empty;
    private string appstorepath = string.Empty;
    private string platform = string.Empty;
    private string bundleURL = string.Empty;
    private string relativePath = string.Empty;
    private string webNewsUrl = string.Empty;
    public McAppConfig(JSONNode dataNode)
    {
        // getPrefix returns "android", so the keys read are "appversion_android", "assets_android"
        // and "appstore_android".
        string platformPostfix = this.getPrefix();
        appVersion = dataNode["appversion_"+ platformPostfix].AsFloat;
        assetPath = (string)dataNode["assets_" + platformPostfix];
        platform = platformPostfix + "/";
        appstorepath = (string)dataNode["appstore_" + platformPostfix];
        // Appends "android/" to the shared bundleUrl value, giving the per-platform bundle folder
        // URL.
        bundleURL = (string)dataNode["bundleUrl"] + platform;
        webNewsUrl = (string)dataNode["webUrl"];
    }

    public string AssetPath
    {
        get
        {
            return assetPath;
        }
    }

    public float AppVersion
    {
        get
        {
            return appVersion;
        }
    }

    public string PlatformPrefix
    {
        get
        {
            return platform;
        }
    }

    public string AppstorePath
    {
        get
        {
            return appstorepath;
        }
    }

    public string BundleURL
    {
        get
        {
            return bundleURL;
        }
    }

    public string RelativePath
    {
        get
        {
            return relativePath;
        }
    }

    public string WebUrl
    {
        get
        {
            return webNewsUrl;
        }
    }

    //platform
    #region platform
    private string getPrefix()
    {
        return "android";
    }
    #endregion
}
