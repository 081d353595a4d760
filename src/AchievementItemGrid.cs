/*
 * Fills one reusable achievement list item by showing one of six child panels, chosen by the
 * achievement's category, and filling that panel's labels and images. Awake caches the children by
 * path and sets localized labels, and Start sets the coin sprites. After that, setContent is
 * called for each item: it detaches the previous icon download, switches panels and calls the
 * matching layout method. Game items take their icon from a local file or download it and cache
 * it. Update pulses the Claim button of normal items that are done.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Torbeno.Achivement.Model;

public class AchievementItemGrid : GridViewItem
{
	#region inspector
	/// <summary>
	/// Seconds for one sweep of the Claim pulse from its start state to its end state; Update
	/// divides deltaTime by it.
	/// </summary>
	private const float norClaimTime = 0.25f;

	[SerializeField]
	private Transform tranNormal;		// 預設
	[SerializeField]
	private Transform tranGame;			// game
	[SerializeField]
	private Transform tranInvite;		// invite friend
	[SerializeField]
	private Transform tranRate;			// rate app
	[SerializeField]
	private Transform tranVideo;		// video ads
	[SerializeField]
	private Transform tranOffer;		// offer

	private Text txtNormalTitle;		// item's title
	private Text txtNormalDesc;			// item's description
	private Text txtNormalReward;		// item's reward
	private Text txtNormalIsGet;		// item's is get
	private Text txtNormalClaim;
	private Image normalBadgeIcon;		// icon image
	private Image normalClaimBg;		// background
	private Image imgNormalGet;			// image bg
	private RectTransform normalCoins;
	/// <summary>
	/// Pulse progress, clamped back into 0..1 whenever a step leaves that range; norDir (+1 or -1)
	/// gives its direction, and SetNormalLayout resets both.
	/// </summary>
	private float norClaimLerp;
	private bool norClaimStart;

	private Image imgGameIcon;			// icon image
	private Image imgGameNew;			// new image
	private Image imgGameCoins;			// coins
	private Text txtGameTitle;			// item's title
	private Text txtGameDesc;			// item's description
	private Text txtGameTry;			// item's try
	private Text txtGameNew;			// item's new
	private Text txtGameCoins;			// item's coins
	private Button btnGameTry;			// item's button

	private Image imgInviteIcon;		// icon image
	private Text txtInviteTitle;		// item's title
	private Text txtInviteCoins;		// item's coins

	private Image imgRateIcon;			// icon image
	private Text txtRateTitle;			// item's title

	private Image imgVideoIcon;			
	private Image imgVideoBtn;
	private Image imgVideoCoins;		// coins
	private Text txtVideoCoins;			// item's coins
	private Text txtVideoReceive;
	private Text txtVideoDoneTime;

	private Image imgOfferIcon;			// icon image
	private Text txtOfferTitle;			// item's title
	private Text txtOfferDesc;			// item's descript
	private Text txtOfferGo;			// item's go
	#endregion

	/// <summary>
	/// Set only by SetGameLayout; the download and cache callbacks read it to find the icon's
	/// achievement id.
	/// </summary>
	private BaseAchievement _data;
	private int norDir = 1;
	/// <summary>
	/// URL of this item's game icon download; it is non-empty only after a game layout, and its
	/// listener is removed on the next setContent or on destroy.
	/// </summary>
	private string _url = string.Empty;
	/// <summary>
	/// Prefix of the cached icon file, whose full path is internal path + prefix + achievement id +
	/// .png; for example, id 12 gives ICON_ACH_12.png.
	/// </summary>
	private string PREFIX_ACHIEVEMENT = "ICON_ACH_";

	// =============================:Functiond:===============================
	#region MonoBehaviour Functions
	void Awake ()
	{
		// Paths are relative to each serialized panel transform, so all six panels must be
		// assigned in the inspector before Awake runs.
		txtNormalTitle			= ShortCut.GetComp<Text>(tranNormal, "Title");
		txtNormalDesc			= ShortCut.GetComp<Text>(tranNormal, "Desc");
		txtNormalReward			= ShortCut.GetComp<Text>(tranNormal, "Button/Top/Text");
		imgNormalGet            = ShortCut.GetComp<Image>(tranNormal, "Button");
		normalBadgeIcon			= ShortCut.GetComp<Image>(tranNormal, "BadgeIcon");
		txtNormalClaim			= ShortCut.GetComp<Text>(tranNormal, "Button/Claim");
		normalCoins				= ShortCut.GetComp<RectTransform>(tranNormal, "Button/Top");
		normalClaimBg			= ShortCut.GetComp<Image>(tranNormal, "Button/ClaimBg");

		imgGameIcon              = ShortCut.GetComp<Image>(tranGame, "Icon");
		txtGameTitle             = ShortCut.GetComp<Text>(tranGame, "Title");
		txtGameDesc              = ShortCut.GetComp<Text>(tranGame, "Desc");
		btnGameTry               = ShortCut.GetComp<Button>(tranGame, "BtnTry");
		txtGameTry               = ShortCut.GetComp<Text>(tranGame, "BtnTry/Text");
		imgGameNew               = ShortCut.GetComp<Image>(tranGame, "New");
		txtGameNew               = ShortCut.GetComp<Text>(tranGame, "New/Text");
		imgGameCoins             = ShortCut.GetComp<Image>(tranGame, "Coins");
		txtGameCoins             = ShortCut.GetComp<Text>(tranGame, "Coins/Text");

		imgInviteIcon            = ShortCut.GetComp<Image>(tranInvite, "Icon");
		txtInviteTitle           = ShortCut.GetComp<Text>(tranInvite, "Title");
		txtInviteCoins           = ShortCut.GetComp<Text>(tranInvite, "Coins/Text");

		imgRateIcon              = ShortCut.GetComp<Image>(tranRate, "Icon");
		txtRateTitle             = ShortCut.GetComp<Text>(tranRate, "Title");

		imgVideoIcon			 = ShortCut.GetComp<Image>(tranVideo, "Icon");
		imgVideoBtn				 = ShortCut.GetComp<Image>(tranVideo, "ImgBtnVideo");
		txtVideoCoins            = ShortCut.GetComp<Text>(tranVideo, "Coins/Text");
		txtVideoReceive			 = ShortCut.GetComp<Text>(tranVideo, "txtReceive");
		txtVideoDoneTime		 = ShortCut.GetComp<Text>(tranVideo, "txtDoneTime");

		imgOfferIcon             = ShortCut.GetComp<Image>(tranOffer, "Icon");
		txtOfferTitle            = ShortCut.GetComp<Text>(tranOffer, "Title");
		txtOfferDesc            = ShortCut.GetComp<Text>(tranOffer, "Discount/Desc");
		txtOfferGo               = ShortCut.GetComp<Text>(tranOffer, "Discount/BtnTry/txtGo");

		// InitText writes to the Text fields cached above, so it must come after the lookups.
		InitText();
		base.Awake();
	}

	void Start()
	{
		InitImage();
	}

	private void InitImage()
	{
		ShortCut.GetComp<Image>(tranNormal,"Button/Top/Image").sprite = CCSpriteController.Instance.getSpriteByName("sp002");
		imgGameCoins.sprite = CCSpriteController.Instance.getSpriteByName("sp002");
		ShortCut.GetComp<Image>(tranInvite,"Coins").sprite = CCSpriteController.Instance.getSpriteByName("sp002");
		// The video coin image set here is overwritten later by SetGameLayout and by
		// SetVideoLayout.
		ShortCut.GetComp<Image>(tranVideo, "Coins").sprite = CCSpriteController.Instance.getSpriteByName("sp009");
	}

	private void InitText()
	{
		txtNormalClaim.text = LanguageMgr.getText("common/claim");
		txtGameTry.text = LanguageMgr.getText("acheivement/ui/try");
		txtGameNew.text = LanguageMgr.getText("acheivement/ui/new");
		txtInviteTitle.text = LanguageMgr.getText("acheivement/ui/invite");
		txtRateTitle.text = LanguageMgr.getText("acheivement/ui/rate");
		txtVideoReceive.text = LanguageMgr.getText("acheivement/ui/receive");
		txtOfferTitle.text = LanguageMgr.getText("acheivement/ui/offer1");
		txtOfferDesc.text = LanguageMgr.getText("acheivement/ui/offer1desc");
		txtOfferGo.text = LanguageMgr.getText("acheivement/ui/go");
	}

	void Update()
	{
		// The pulse advances only while the Get button is active in the hierarchy, so
		// setIsGet(true) or a hidden item freezes it.
		if (norClaimStart && imgNormalGet.gameObject.activeInHierarchy)
		{
			// Example: with lerp 0.96, deltaTime 0.02 and norDir 1, the result is 0.96 + 0.02 /
			// 0.25 = 1.04; the check below then flips norDir to -1 and clamps to 1, so the
			// following frames run back toward 0.
			norClaimLerp += Time.deltaTime * norDir / norClaimTime;
			// At 0 the Claim background is opaque and the button measures 111.6 by 90.55; at 1 the
			// background has alpha 0.3 and the button measures 118.3 by 96.
			normalClaimBg.color = Color.Lerp(new Color(0.5f, 0.917f, 1f, 1f), new Color(0.5f, 0.917f, 1f, 0.3f), norClaimLerp);
			imgNormalGet.rectTransform.sizeDelta = Vector2.Lerp(new Vector2(111.6f,90.55f),new Vector2(118.3f,96f), norClaimLerp);
			if (norClaimLerp > 1f || norClaimLerp < 0f)
			{
				norDir = -norDir;
				norClaimLerp = Mathf.Clamp(norClaimLerp, 0f, 1f);
			}
		}
	}
    #endregion

    // =============================:Public Functiond:===============================
    #region Public Functions
    /// <summary>
    /// set view display
    /// </summary>
    /// <param name="data">Data.</param>
    public void setContent(BaseAchievement data)
	{
		// Items are reused, so the previous game icon's listener is dropped first; _url is set
		// again only if the new data is a game item.
		if (!string.IsNullOrEmpty(_url))
		{
			AchievementController.Instance.RemoveDownloadIconListener(_url);
			_url = string.Empty;
		}
		// Category 7 is game, 8 invite, 9 rate, 10 video and 11 offer; every other value,
		// including unknown ones, uses the normal panel.
		InitLayout(data.Data.Category);				// init ui

		if (data.Data.Category == 7)
		{
			SetGameLayout(data);
		}
		else if (data.Data.Category == 8)
		{
			SetInviteLayout(data);
		}
		else if (data.Data.Category == 9)
		{
			SetRateLayout(data);
		}
		else if (data.Data.Category == 10)
		{
			SetVideoLayout(data);
		}
		else if (data.Data.Category == 11)
		{
			SetOfferLayout(data);
		}
		else
		{
			SetNormalLayout(data);
		}
	}

	/// <summary>
	/// set game ui's data
	/// </summary>
	/// <param name="data">Data.</param>
	private void SetGameLayout(BaseAchievement data)
	{
		_data = data;
		// A category 7 item that is not a ForeverAchievement leaves the game panel showing its
		// previous contents.
		if (data is ForeverAchievement)
		{
			ForeverAchievement temp = (ForeverAchievement)data;
			_url = temp.GameIconLink;

			imgGameIcon.sprite = null;
			txtGameTitle.text = LanguageMgr.getText (temp.Data.Name);
			txtGameDesc.text = LanguageMgr.getText (temp.Data.Description);
			txtGameCoins.text = string.Format ("X {0}", temp.Reward);
			imgGameNew.gameObject.SetActive(!temp.IsDone);
			imgGameCoins.gameObject.SetActive (!temp.IsGet);
			// The button reads Claim only when the game's bundle is installed and the reward is
			// still unclaimed; otherwise it reads Try.
			if (NativeUtils.IsAppInstalled(temp.BundleName) && !temp.IsGet)
			{
				txtGameTry.text = LanguageMgr.getText("common/claim");
			}
			else
			{
				txtGameTry.text = LanguageMgr.getText("acheivement/ui/try");
			}

			// This writes the video panel's coin image, which is why SetVideoLayout sets that
			// sprite again each time it runs.
			ShortCut.GetComp<Image>(tranVideo, "Coins").sprite = CCSpriteController.Instance.getSpriteByName("sp002");

			string path = FileUtils.Instance.getInternalPath() + PREFIX_ACHIEVEMENT + temp.Data.Id + ".png";
			// With no cached file, a placeholder spins around Y forever (SetLoops(-1)) and a
			// download is queued; the spin stops in OnIconReady or when a cached file is loaded.
			if (!FileUtils.Instance.isFileExist(path))
			{
				imgGameIcon.sprite = Instantiate(Resources.Load("UI/ui_home_rotate", typeof(Sprite))) as Sprite;
				imgGameIcon.transform.DORotate(new Vector3(0,180,0), 2.0f).SetLoops(-1);
				DownloadHandler.Instance.addDownloadTask(new DownloadOperation(_url, OnIconReady, OnDownloadIconFail, OnDownloadingIcon, 0));
			}
			else
			{
				SetImageFromCache(temp.Data.Name);
			}
		}
	}

	/// <summary>
	/// On success, builds the sprite from the response bytes and writes them under the same prefix,
	/// id and .png, so the next SetGameLayout takes the cache branch. It then kills the spin and
	/// resets the rotation.
	/// </summary>
	private void OnIconReady(DownloadOperation op)
	{
		if (_data is ForeverAchievement)
		{
			ForeverAchievement temp = (ForeverAchievement)_data;
			imgGameIcon.sprite = Utils.SpriteFromBytes(op.Response.Data);
			FileUtils.Instance.writeBytes(op.Response.Data, PREFIX_ACHIEVEMENT + temp.Data.Id, ".png");
			imgGameIcon.transform.DOKill(false);
			imgGameIcon.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
	}

	/// <summary>
	/// Loads the icon from the file named by _data's id; if no file exists, nothing changes and any
	/// placeholder keeps spinning.
	/// </summary>
	private void SetImageFromCache(string name)
	{
		if (_data is ForeverAchievement)
		{
			ForeverAchievement temp = (ForeverAchievement)_data;
			string path = FileUtils.Instance.getInternalPath() + PREFIX_ACHIEVEMENT + temp.Data.Id + ".png";
			if(FileUtils.Instance.isFileExist(path))
			{
				byte[] data = FileUtils.Instance.getFileData(path);
				imgGameIcon.sprite = Utils.SpriteFromBytes(data);
				imgGameIcon.transform.DOKill(false);
				imgGameIcon.transform.localRotation = Quaternion.Euler(Vector3.zero);
			}
		}
	}

	/// <summary>
	/// A failed download falls back to the cache; if the file is still missing, the spinning
	/// placeholder stays.
	/// </summary>
	private void OnDownloadIconFail(DownloadOperation op)
	{
		if (_data is ForeverAchievement)
		{
			ForeverAchievement temp = (ForeverAchievement)_data;
			SetImageFromCache (temp.Data.Name);
		}
	}

	private void OnDownloadingIcon(DownloadOperation op)
	{

	}

	/// <summary>
	/// set invite ui's data
	/// </summary>
	/// <param name="data">Data.</param>
	private void SetInviteLayout(BaseAchievement data)
	{
		txtInviteCoins.text = string.Format("X {0}", data.Reward);
	}

	private void SetRateLayout(BaseAchievement data)
	{

	}

	private void SetVideoLayout(BaseAchievement data)
	{
		if (data is VideoAchievement)
		{
			VideoAchievement temp = (VideoAchievement)data;
			ShortCut.GetComp<Image>(tranVideo, "Coins").sprite = CCSpriteController.Instance.getSpriteByName("sp009");
			txtVideoCoins.text = string.Format("X {0}", data.Reward);
			// remain is TotalDoneTime minus DoneTime truncated to an int. For example, a total of
			// 5 with DoneTime 5.0 gives 0, so the button turns gray, while DoneTime 4.7 gives 5 -
			// 4 = 1 and the button stays white.
			int remain = temp.TotalDoneTime - (int)temp.DoneTime;
			txtVideoDoneTime.text = string.Format("{0}/{1}",temp.CycleDoneTime,temp.TargetDoneTime);
			if(remain <= 0)
			{
				imgVideoBtn.color = Color.gray;
			}
			else
			{
				imgVideoBtn.color = Color.white;
			}
		}
	}

	private void SetOfferLayout(BaseAchievement data)
	{
		// Offers that are not a PeriodAchievement keep whatever title and description the panel
		// already shows, starting from the InitText defaults.
		if (data is PeriodAchievement)
		{
			txtOfferTitle.text = LanguageMgr.getText(data.Data.Name).ToUpper();
			txtOfferDesc.text = LanguageMgr.getText(data.Data.Description).ToUpper();
		}
	}

	private void SetNormalLayout(BaseAchievement data)
	{
		// doneTime is the target count; only daily and one-time achievements fill the normal
		// panel, and any other type returns and leaves the panel as it was.
		float doneTime = 1;
		if (data is DailyAchievement)
		{
			doneTime = (data as DailyAchievement).RandomDoneTime;
		}
		else if (data is OneTimeAcheiement)
		{
			// The target comes from the donetime entry via Convert.ToInt16, which throws if the
			// value is not numeric or does not fit in 16 bits.
			doneTime = System.Convert.ToInt16(data.Data.AdditionalDatas["donetime"]);
		}
		else
		{
			return;
		}
		// Example: DoneTime 3 with a target of 4 gives 75 and the title TITLE (75 %), while 1 of 3
		// gives 33.33 because of the 0.## format. Since this is float division, a zero target
		// gives infinity or NaN rather than an exception.
		float per = data.DoneTime / doneTime * 100;
		txtNormalTitle.text = string.Format("{0} ({1:0.##} %)",
			LanguageMgr.getText(data.Data.Name).ToUpper(),per);
		txtNormalDesc.text = LanguageMgr.getText(data.Data.Description).ToUpper();
		normalBadgeIcon.sprite = Instantiate(Resources.Load<Sprite>(data.IsDone ?
			"UI/UI03_home/ui_home_achievements_badged" : "UI/UI03_home/ui_home_achievements_questionmark"));

		// The reward is truncated to an int, so 12.9 shows as x12.
		txtNormalReward.text = "x" + (int)data.Reward;
		imgNormalGet.gameObject.SetActive(!data.IsGet);
		txtNormalClaim.gameObject.SetActive(data.IsDone);
		normalClaimBg.gameObject.SetActive(data.IsDone);
		// Resets the pulse to its start state so a reused item never begins mid-sweep; the pulse
		// runs only when the achievement is done.
		normalClaimBg.color = new Color(0.5f, 0.917f, 1f, 1f);
		imgNormalGet.rectTransform.sizeDelta = new Vector2(111.6f,90.55f);
		norClaimStart = data.IsDone;
		norDir = 1;
		norClaimLerp = 0;
		if (!data.IsDone)
		{
			normalCoins.anchoredPosition = new Vector2(0f,0f);
		}
		else
		{
			normalCoins.anchoredPosition = new Vector2(0f,17.8f);
		}
	}

	private void InitLayout(int category)
	{
		if (category == 7)
		{
			tranNormal.gameObject.SetActive(false);
			tranGame.gameObject.SetActive(true);
			tranInvite.gameObject.SetActive(false);
			tranRate.gameObject.SetActive(false);
			tranVideo.gameObject.SetActive(false);
			tranOffer.gameObject.SetActive(false);
		}
		else if (category == 8)
		{
			tranNormal.gameObject.SetActive(false);
			tranGame.gameObject.SetActive(false);
			tranInvite.gameObject.SetActive(true);
			tranRate.gameObject.SetActive(false);
			tranVideo.gameObject.SetActive(false);
			tranOffer.gameObject.SetActive(false);
		}
		else if (category == 9)
		{
			tranNormal.gameObject.SetActive(false);
			tranGame.gameObject.SetActive(false);
			tranInvite.gameObject.SetActive(false);
			tranRate.gameObject.SetActive(true);
			tranVideo.gameObject.SetActive(false);
			tranOffer.gameObject.SetActive(false);
		}
		else if (category == 10)
		{
			tranNormal.gameObject.SetActive(false);
			tranGame.gameObject.SetActive(false);
			tranInvite.gameObject.SetActive(false);
			tranRate.gameObject.SetActive(false);
			tranVideo.gameObject.SetActive(true);
			tranOffer.gameObject.SetActive(false);
		}
		else if (category == 11)
		{
			tranNormal.gameObject.SetActive(false);
			tranGame.gameObject.SetActive(false);
			tranInvite.gameObject.SetActive(false);
			tranRate.gameObject.SetActive(false);
			tranVideo.gameObject.SetActive(false);
			tranOffer.gameObject.SetActive(true);
		}
		else
		{
			tranNormal.gameObject.SetActive(true);
			tranGame.gameObject.SetActive(false);
			tranInvite.gameObject.SetActive(false);
			tranRate.gameObject.SetActive(false);
			tranVideo.gameObject.SetActive(false);
			tranOffer.gameObject.SetActive(false);
		}
	}

	public void setIsGet(bool v)
	{
		imgNormalGet.gameObject.SetActive(!v);
	}

	public void ActiveGameNew(bool b)
	{
		imgGameNew.gameObject.SetActive (b);
	}

	/// <summary>
	/// Re-runs the video layout so its counter and button color match new counts without a full
	/// setContent.
	/// </summary>
	public void RefreshVideoView(BaseAchievement data)
	{
		SetVideoLayout (data);
	}

	void OnDestroy()
	{
		if (!string.IsNullOrEmpty(_url))
		{
			AchievementController.Instance.RemoveDownloadIconListener(_url);
		}
	}
    #endregion
}
