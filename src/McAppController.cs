/*
 * Boots the app as a lazily created singleton that survives scene loads. Start calls initGame,
 * which downloads a version JSON and builds the McAppConfig from it. It then either prompts for a
 * store update or, after refreshing the local db.sqlite when needed, downloads the asset bundle
 * build list. When the bundle manager reports completion, fonts, ad, purchase and static data
 * managers are set up and the main menu loads two seconds later. Download failures fall back to
 * the bundled database and the cached build list, and pause, resume and quit hooks handle alarms
 * and persistence.
 */
using System;
using System.Collections;
using System.Text;
using Firebase.Messaging;
using Soomla.Store;
using Global;
using TALNEZO;
using System.IO;
using System.Collections.Generic;

using Vuforia;
using Spine;
using SimpleJSON;

using UnityEngine;

using UnityEngine.UI;
using Facebook.Unity;
using static DonkuBackgroundAlarm;

/// <summary>
/// Unity adds FensalixLibs whenever this component is added, so the GetComponent call in Awake
/// finds it, including on the object the instance getter creates.
/// </summary>
[RequireComponent(typeof(FensalixLibs))]
public class McAppController : AppController
{
    [SerializeField]
    public const bool forceCN = false;

    #region Variables

    /// <summary>
    /// Set in Awake to the component that woke, and read by the instance getter.
    /// </summary>
    private static McAppController _self;
    private FensalixLibs framework;
    private SEManager seManager;
    private BGMManager bgmManager;

    /// <summary>
    /// Smoothed frame time for the FPS label, updated in Update and read in OnGUI.
    /// </summary>
    private float deltaTime = 0.0f;

    [SerializeField]
    private bool isFPSOn = false;
    public static string APP_NAME = "Hoku Warriors";
    /// <summary>
    /// Filled from the config's store path once the version download succeeds; empty before that.
    /// </summary>
    public static string APP_STORE = string.Empty;

    [SerializeField]
    public bool useDebugBundle = false;

    [SerializeField]
    private bool ignoreSceneBundle = false;

    /// <summary>
    /// When set, Awake clears Unity's asset bundle cache before any bundle loading starts.
    /// </summary>
    [SerializeField]
    private bool cleanCache = false;

    /// <summary>
    /// Both flags are overwritten from PlayerPrefs by load() in Awake and written back by save() on
    /// quit.
    /// </summary>
    private bool isNotifcationOn = true;
    private bool isVROn = true;
    private McAppConfig config = null;

    
    /// <summary>
    /// Raised by the IsVROn setter with the value as assigned, without the gyroscope check the
    /// getter applies.
    /// </summary>
    public event Action<bool> OnVRModeChanged;
    #endregion
    #region Override from AppController
    /// <summary>
    /// Everything after the version request happens inside download callbacks, so this method
    /// returns before any of it runs.
    /// </summary>
    public override void initGame() {

        Input.multiTouchEnabled = false;
        FileUtils.Instance.createDirectory("screenCapture");
        
        string json_url;
        json_url = "https://assets.example/Donku/v1.7/version.json";
        if(useDebugBundle)
        {
            json_url = "https://assets.example/Donku/v1.7/version.json";
        }

        DownloadHandler.Instance.Get(new DownloadOperation(json_url,
           new OnDownloadTaskCompleteListener((DownloadOperation task) =>
           {
               string content = Encoding.UTF8.GetString(task.Response.Data);
               Debug.Log("version " + content);
               JSONNode versionNode = JSON.Parse(content);
               // Built before branching so the nested callbacks and the Configuration property can
               // read it.
               config = new McAppConfig(versionNode);

               float serverVersion = versionNode["version"].AsFloat;
               string path = (string)versionNode["path"];
               


               APP_STORE = config.AppstorePath;
               // Kept in a field because the database download callback later stores it as the
               // DBversion preference.
               newVersion = serverVersion;
               // False means the installed build is recent enough (see CompareAppVersion), so
               // loading continues instead of asking for an update.
               if (CompareAppVersion(config.AppVersion) == false)
               {
                   // The database is fetched when the server reports a newer data version or no
                   // local db.sqlite exists; otherwise the asset bundle step starts at once.
                   if (StaticDataManager.Instance.GetDBVersion() < serverVersion || FileUtils.Instance.isFileExist(FileUtils.Instance.getInternalPath() + "db.sqlite") == false)
                   {
                       DownloadHandler.Instance.Get(new DownloadOperation(path,
               new OnDownloadTaskCompleteListener((DownloadOperation subtask) =>
               {
                   ///read data from bytes 
                   string dbPath = FileUtils.Instance.getInternalPath() + "db.sqlite";
                   File.WriteAllBytes(dbPath, subtask.Response.Data);

                   // Recorded only after the file is written, so a failed download leaves the old
                   // version number in place.
                   PlayerPrefs.SetFloat("DBversion", newVersion);
                   PlayerPrefs.Save();


                   initAssetBundles(config.AssetPath, config.BundleURL);
               }), new OnDownloadTaskFailListener(OnDownloadTaskFail), new OnDownloadTaskProgressListener(OnDownloadTaskProgress)));
                   }
                   else
                   {
                       initAssetBundles(config.AssetPath, config.BundleURL);
                   }
               }
               else
               {
                   // Stays empty for any language outside the four handled cases, giving an alert
                   // with no text.
                   string strMsg = string.Empty;
                   switch (LanguageMgr.Instance.getLanguage())
                   {
                       case LanguageMgr.LanguageType.LANG_SC:
                           strMsg = "请更新到最新版本";
                           break;
                       case LanguageMgr.LanguageType.LANG_TC:
                           strMsg = "請更新到最新版本";
                           break;

                       case LanguageMgr.LanguageType.LANG_EN:
                           strMsg = "Please update to the latest version";
                           break;

                       case LanguageMgr.LanguageType.LANG_JP:
                           strMsg = "最新のバージョンに更新してください";
                           break;
                   }
                   HUD alert = HUDController.createHUD("", strMsg, HUD.HUDType.kTrueFalse);
                   alert.OnAlertButtonDidClickEvent += (HUD name, int button) =>
                   {
                       // Only button index 1 opens the store page; other buttons do nothing here.
                       if (button == 1)
                       {
                           Application.OpenURL(config.AppstorePath);
                       }
                   };
                   alert.push(true);
               }
           }), new OnDownloadTaskFailListener(OnDownloadTaskFail), new OnDownloadTaskProgressListener(OnDownloadTaskProgress)));
    }


    #endregion
    public McAppConfig Configuration
    {
        get
        {
            return config;
        }
    }


    #region Singleton (Access)

    /// <summary>
    /// Returns the component registered in Awake; if none exists yet, creates a new GameObject
    /// carrying it, whose Awake also sets _self.
    /// </summary>
    public static McAppController instance
    {
        get
        {
            if (_self == null)
            {
                GameObject o = new GameObject("McAppController", typeof(McAppController));
                _self = o.GetComponent<McAppController>();
            }
            return _self;
        }
    }
    void Awake()
    {
        if (cleanCache)
        {
            Caching.CleanCache();
        }

        // Keeps the controller alive across scene loads, so it outlives the switch made later by
        // nextScene.
        DontDestroyOnLoad(this);
        McAppController._self = this;
        mapplicationName = "Donku";
        framework = GetComponent<FensalixLibs>();
        seManager = GetComponent<SEManager>();
        bgmManager = GetComponent<BGMManager>();

        // Restores the VR and notification flags before anything reads them.
        load();

        Screen.fullScreen = false;

        FirebaseMessaging.TokenReceived += OnTokenReceived;
        FirebaseMessaging.MessageReceived += OnMessageReceived;

        // One-shot subscription: the handler removes itself when first called.
        AAssetBundleDownloadManager.Instance.OnAssetBundleDownloadFinishedEvent += AssetBundleDidDownloaded;
    }

    public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        Debug.Log("Received Registration Token: " + token.Token);
    }

    public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        Debug.Log("Received a new message from: " + e.Message.From);
    }

    /// <summary>
    /// Reference resolution of 640x1136 (portrait), replaceable through the property.
    /// </summary>
    private Vector2 designResolutionSize = new Vector2(640, 1136);
    public Vector2 DesignResolutionSize
    {
        get
        {
            return designResolutionSize;
        }
        set
        {
            designResolutionSize = value;
        }
    }

    private float newVersion = 1f;

    /// <summary>
    /// Final startup step, run when the bundle manager reports the download finished.
    /// </summary>
    private void AssetBundleDidDownloaded(string value)
    {
        AAssetBundleDownloadManager.Instance.OnAssetBundleDownloadFinishedEvent -= AssetBundleDidDownloaded;


        // Suffixes 0 to 2 use fonts from Resources, while suffix 3 takes its fonts from the "font"
        // bundle, which is why this setup waits for the bundle download.
        LanguageMgr.Instance.initFontMapping(LanguageMgr.suffix[0], Resources.Load<Font>("Fonts/Armageda Wide"),
            Resources.Load<Font>("Fonts/Beautiful Heartbeat"));

        LanguageMgr.Instance.initFontMapping(LanguageMgr.suffix[1], Resources.Load<Font>("Fonts/Armageda Wide"),
            Resources.Load<Font>("Fonts/Beautiful Heartbeat"));
        LanguageMgr.Instance.initFontMapping(LanguageMgr.suffix[2], Resources.Load<Font>("Fonts/Armageda Wide"),
            Resources.Load<Font>("Fonts/Beautiful Heartbeat"));
        //load jp font
        LanguageMgr.Instance.initFontMapping(LanguageMgr.suffix[3], AAssetBundleController.Instance.GetBundleAsset<Font>("font", "ipaexg"),
            AAssetBundleController.Instance.GetBundleAsset<Font>("font", "Mikachan"));
        UnityAdsMgr.instance.Init();

        IAPMgr.instance().initialSmoolaIAP();

        StaticDataManager.Instance.initData();

        // Starts the two-second wait before MainMenuScene; the lines below run right away without
        // waiting for it.
        StartCoroutine(nextScene());
        // Removes the progress HUD pushed by initAssetBundles, if it is still shown.
        var assetDownloadHUD = HUDController.Instance.findHUD<AssetDownloadHUD>();
        if (assetDownloadHUD != null)
        {
            assetDownloadHUD.dismiss();
        }

    }
    #endregion
    /// <summary>
    /// Runs after Awake, so load() and the event subscriptions are in place before the download
    /// chain starts.
    /// </summary>
    private void Start()
    {
        initGame();
    }

    public bool IsNotifcationOn
    {
        set { isNotifcationOn = value; }
        get { return isNotifcationOn; }
    }

    /// <summary>
    /// Getter reports true only when the flag is on and the device has a gyroscope; the setter
    /// stores the raw value and notifies OnVRModeChanged listeners.
    /// </summary>
    public bool IsVROn
    {
        set
        {
            isVROn = value;
            if (OnVRModeChanged != null)
                OnVRModeChanged(value);
        }
        get
        {
            return isVROn && SystemInfo.supportsGyroscope == true;
        }
    }
    #region Game methods

    private void Update()
    {
        // Exponential moving average with weight 0.1: starting at 0, a steady 0.02 s frame gives
        // 0.002, then 0.0038, approaching 0.02 (50 fps) over later frames.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    private void initWorriesData()
    {
        TALNEZOMathTable.Instance.initMathTable();
    }


    /// <summary>
    /// Pushes the download HUD, fetches the build list at buildListPath and hands it with
    /// bundlePath to the bundle controller; the HUD is dismissed later in AssetBundleDidDownloaded.
    /// </summary>
    public void initAssetBundles(string buildListPath, string bundlePath)
    {
        HUDController.Instance.pushHUD("AssetDownloadHUD");
        //json
        DownloadHandler.Instance.Get(new DownloadOperation(buildListPath,
           new OnDownloadTaskCompleteListener((DownloadOperation task) =>
           {
               string content = Encoding.UTF8.GetString(task.Response.Data);
               AAssetBundleController.Instance.loadAssetList(content, bundlePath, ignoreSceneBundle);

               // Both values are cached so GetAssetsListFail can reuse them when a later start
               // cannot download the list.
               AAssetBundleController.Instance.CachedSetting.save("CachedBuildList", content);
               AAssetBundleController.Instance.CachedSetting.save("CachedBundleURL", bundlePath);

           }), new OnDownloadTaskFailListener((DownloadOperation task) => { GetAssetsListFail(); }), new OnDownloadTaskProgressListener(OnDownloadTaskProgress)));
    }


    /// <summary>
    /// Offline fallback: reuses the last cached build list and bundle URL, passing false instead of
    /// ignoreSceneBundle; with nothing cached it only shows a connection alert.
    /// </summary>
    private void GetAssetsListFail()
    {

        string content = AAssetBundleController.Instance.CachedSetting.CacheBuildList;
        if (content.Length > 0)
        {
            AAssetBundleController.Instance.loadAssetList(content, AAssetBundleController.Instance.CachedSetting.CacheBundleURL, false);
        }
        else
        {
            // getText returning the key itself marks a missing translation, in which case the
            // English sentence is used.
            string errMsg = LanguageMgr.getText("common/alert/129").Equals("common/alert/129") ? "You must be connected to the internet to access this feature. Please connect and try again." : LanguageMgr.getText("common/alert/129");
            HUDController.createHUD("", errMsg, HUD.HUDType.kConfirm).push(true);
        }
    }

    /// <summary>
    /// True when the server version is both higher than Application.version and at least 0.1 ahead:
    /// app 1.5 against server 1.7 gives true (update alert), against 1.55 gives false (continue).
    /// </summary>
    private bool CompareAppVersion(float serVersion)
    {
        Debug.Log("Ser Version " + serVersion + " / AppVErsion " + Application.version);
        // InvariantCulture makes a version string like "1.5" parse the same on devices whose
        // locale uses a comma decimal separator; the string must be a plain decimal number for
        // Convert.ToSingle to accept it.
        if ((Convert.ToSingle(Application.version, System.Globalization.CultureInfo.InvariantCulture) < serVersion) && serVersion - Convert.ToSingle(Application.version, System.Globalization.CultureInfo.InvariantCulture) >= 0.1f)
        {
            return true;
        }
        return false;
    }



    /// <summary>
    /// Copies the database shipped in Resources at db/db to db.sqlite only if no local file exists,
    /// then tries the cached build list.
    /// </summary>
    private void initializationData()
    {
        if (FileUtils.Instance.isFileExist(FileUtils.Instance.getInternalPath() + "db.sqlite") == false)
        {
            TextAsset stateMachineData = Resources.Load("db/db") as TextAsset;
            string dbPath = FileUtils.Instance.getInternalPath() + "db.sqlite";
            System.IO.File.WriteAllBytes(dbPath, stateMachineData.bytes);
        }


        GetAssetsListFail();
    }
    #endregion

    #region property
    public FensalixLibs FensalixFramework
    {
        get { return framework; }
    }

    public SEManager SEManager
    {
        get { return seManager; }
    }

    public BGMManager BGMManager
    {
        get { return bgmManager; }
    }

    public FensalixScreenCaptureHandler FensalixScreenCaptureHandler
    {
        get { return framework.FensalixScreenCaptureHandler; ; }
    }
    #endregion
    #region Methods

    /// <summary>
    /// Waits two seconds of scaled game time before switching to MainMenuScene.
    /// </summary>
    IEnumerator nextScene()
    {
        yield return new WaitForSeconds(2f);
        SceneManager.Instance.replaceScene("MainMenuScene");
    }

    public void didRecievedMsg(string tag)
    {
        NFCHandler.Instance.didDetectNFCTag(tag);
    }

    /// <summary>
    /// On pause, schedules two local alarms if notifications are enabled and saves player data; on
    /// resume, cancels all alarms and rechecks reachability, posting the result as
    /// NetworkDidChangeEvent.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus == true)
        {
            if (instance.IsNotifcationOn == true)
            {
                // Interval argument is 60*60*6 = 21600.
                DonkuBackgroundAlarm.Instance.SetDonkuAlarmInterval(McAppController.APP_NAME,
                      LanguageMgr.getText("common/alert/130"), (int)(60 * 60 * 6f), true);
                // A missing setting falls back to 0, so the second alarm's interval becomes 0 +
                // 1800 = 1800.
                float FRAGMENT_SPAWN_DELAY = GDSetting.datas.GetOrDefault<string, float>("FARM_FRAGMENT_SPAWN_DELAY", 0);
                DonkuBackgroundAlarm.Instance.SetDonkuAlarmInterval(LanguageMgr.getText("common/alert/153/title"),
                                        LanguageMgr.getText("common/alert/153"), (int)(FRAGMENT_SPAWN_DELAY + 1800f), false);
            }
            Debug.Log(string.Format("[{0} / {1}] ", GetType().Name, "Pause"));
            PlayerDataManager.Instance.save();
        }
        else
        {
            Debug.Log(string.Format("[{0} / {1}]", GetType().Name, "Resume"));
            DonkuBackgroundAlarm.Instance.CancelAllAlarm();
            NetworkReachability.Instance.checkNetworkAbility(v =>
            {
                NotificationHelper.Instance.notice("Event/NetworkDidChangeEvent", v);
            });
        }
    }
    #endregion

    /// <summary>
    /// Persists state, then frees sprite textures, unloads unused assets and forces a garbage
    /// collection.
    /// </summary>
    private void OnApplicationQuit()
    {
        save();
        CCSpriteController.Instance.removeCCTexture();
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        Debug.Log("OnApplicationQuit");
    }

    private void OnGUI()
    {
        if (isFPSOn == true)
        {
            int w = Screen.width, h = Screen.height;

            GUIStyle myStyle = new GUIStyle();

            // A twentieth of the screen height in integer arithmetic: 1136 px gives 56, and the
            // label sits that many pixels above the bottom edge.
            myStyle.fontSize = h * 2 / 40;
            myStyle.normal.textColor = Color.red;
            // A smoothed frame time of 0.0167 s shows 60, since the format rounds to a whole
            // number.
            float fps = 1.0f / deltaTime;
            string text = string.Format("{0:0}", fps);
            GUI.Label(new Rect(0, h - myStyle.fontSize, w, myStyle.fontSize), text, myStyle);
        }
    }

    public void OnDownloadTaskComplete(byte[] data)
    {

    }

    /// <summary>
    /// Shared failure listener for the version and database downloads, so either failure ends in
    /// initializationData.
    /// </summary>
    public void OnDownloadTaskFail(DownloadOperation task)
    {
        initializationData();
    }

    public void OnDownloadTaskProgress(DownloadOperation task)
    {

    }

    /// <summary>
    /// Booleans are stored as 1 or 0 ints because PlayerPrefs has no bool type.
    /// </summary>
    private void save()
    {
        Debug.Log(string.Format("[{0} / {1}] ", GetType().Name, "OnApplicationQuit"));
        StepCounterController.Instance.saveRecord();
        DBAccess.Instance.close();
        PlayerDataManager.Instance.save();

        PlayerPrefs.SetInt("isVROn", Convert.ToInt32(isVROn));
        PlayerPrefs.SetInt("isNoticeOn", Convert.ToInt32(isNotifcationOn));
        PlayerPrefs.Save();
    }

    private void load()
    {
        // Defaults apply on first run: VR off (0) and notifications on (1).
        isVROn = Convert.ToBoolean(PlayerPrefs.GetInt("isVROn", 0));
        isNotifcationOn = Convert.ToBoolean(PlayerPrefs.GetInt("isNoticeOn", 1));

    }

    private void AuthorizeSuccess(string value)
    {
        SceneManager.Instance.replaceScene(value);
    }
}
