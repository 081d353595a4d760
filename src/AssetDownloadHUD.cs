/*
 * Shows asset bundle download progress on screen. Awake finds the slider and text under Bg and
 * subscribes to the download manager's progress event. Each event writes its message and fraction
 * into them. OnDestroy removes the handler, so the manager's event no longer holds a delegate to
 * this destroyed HUD.
 */
using UnityEngine;
using UnityEngine.UI;

public class AssetDownloadHUD : HUD {

    Slider imgProgress;
    Text txtContent;

    public override void Awake()
    {
        base.Awake();
        imgProgress = GetComp<Slider>("Bg/Progress");
        txtContent = GetComp<Text>("Bg/Content");
        // This must stay paired with the removal in OnDestroy.
        AAssetBundleDownloadManager.Instance.OnAssetBundleDownloadProgessEvent += ReceivedDownloadProgress;
    }

	public override void Start()
    {
        base.Start();
    }

    public override bool PlayPopupSfx()
    {
        return false;
    }


	// Update is called once per frame
	void Update () {
		
	}

    void OnDestroy()
    {
        AAssetBundleDownloadManager.Instance.OnAssetBundleDownloadProgessEvent -= ReceivedDownloadProgress;
    }

    void ReceivedDownloadProgress(string text, float v)
    {
        setText(text);
        setProgress(v);
    }

    void setProgress(float f)
    {
        imgProgress.value = f;
    }

    void setText(string content)
    {
        txtContent.text = content;
    }

}
