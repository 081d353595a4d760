/*
 * Renders one row of the mini-game ranking, used both for grid entries and for the player's own
 * row. After Awake resolves child components by path, InitView skins the background, pattern,
 * score icon and cover for the manager's rank type. SetOrder, SetPlayerName, SetScore and
 * SetFbIcon then fill in one entry. SetOrder picks a medal sprite for ranks 1 to 3 and a plain
 * brand otherwise, placing it by rank type. SetFbIcon(string) shows a grey placeholder and runs a
 * coroutine that fetches the profile picture, keeping its handle so a reused row can cancel it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIminiRankingItemCommon : GridViewItem
{
    private const string TENNIS_RANK_GOLD_BG = "ui_tennis_goldenbrand";
    private const string MUSIC_RANK_GOLD_BG = "ui_ranking_goldenbrand";
    private const string TENNIS_RANK_SILVER_BG = "ui_tennis_silverbrand";
    private const string MUSIC_RANK_SILVER_BG = "ui_ranking_silverbrand";
    private const string TENNIS_RANK_COPPER_BG = "ui_tennis_copperbrand";
    private const string MUSIC_RANK_COPPER_BG = "ui_ranking_copperbrand";

    /// <summary>
    /// Brand and order-text positions used for tennis ranks 1 to 3; every other case uses the
    /// ORIGINAL positions.
    /// </summary>
    private Vector3 TENNIS_BRAND_POS = new Vector3(83.7f, 10.2f, 0);
    private Vector3 TENNIS_BRAND_TXT_POS = new Vector3(22f, -35.3f, 0);
    private Vector3 ORIGINAL_BRAND_POS = new Vector3(105, 7.5f, 0);
    private Vector3 ORIGINAL_BRAND_TXT_POS = new Vector3(2.4f, -1.8f, 0);

    /// <summary>
    /// Handle of the running picture download, kept so SetFbIcon can stop it when the row is
    /// refilled.
    /// </summary>
    private IEnumerator downloadIcon;

    private Image _imgBg;

    private Image _imgOrder;
    private Image _imgPattern;

    private Image _imgFbIcon;
    private Image _imgScoreIcon;
    private Image _imgTennisLine;
    private Image _imgOrderBg;
    private Image _imgIconCover;

    private Text _txtOrder;
    private Text _txtName ;
    private Text _txtScore;

    /// <summary>
    /// Read only by InitView to choose the player background, so it must be set before InitView
    /// runs.
    /// </summary>
    public bool isPlayer = false;

    private void Awake()
    {
        base.Awake();
        InitComponent();
    }

    void Start () {
	    
	}
	
	void Update () {
	
	}

    private void InitComponent()
    {
        _imgBg = GetComponent<Image>();

        _imgOrderBg = ShortCut.GetComp<Image>(transform, "OrderBg");
        _imgOrder = ShortCut.GetComp<Image>(transform, "imgOrder");
        _imgPattern = ShortCut.GetComp<Image>(transform, "Paper/Pattern");
        _imgFbIcon = ShortCut.GetComp<Image>(transform, "Paper/Icon");
        _imgScoreIcon = ShortCut.GetComp<Image>(transform, "Paper/ScoreIcon");
        _imgTennisLine = ShortCut.GetComp<Image>(transform, "Paper/tennisLine");
        _imgIconCover = ShortCut.GetComp<Image>(transform, "Paper/Icon/cover");
        _txtOrder = ShortCut.GetComp<Text>(transform, "imgOrder/Text");
        _txtName = ShortCut.GetComp<Text>(transform, "Paper/txtName");
        _txtScore = ShortCut.GetComp<Text>(transform, "Paper/ScoreIcon/Text");

    }

    public void InitView()
    {
        if (UIminiRankingMgr.instance.rankType == UIminiRankingMgr.RankType.MUSIC)
        {
            // Asset names are prefixed by GetMusicResouce; for example, "ui_ranking_note" becomes
            // "UI/UI07_music/ui_ranking_note".
            _imgBg.sprite = Resources.Load<Sprite>(GetMusicResouce(isPlayer ? "ui_ranking_player_bg" : "ui_music_song_bg"));
            _imgPattern.sprite = Resources.Load<Sprite>(GetMusicResouce("ui_music_song_patern"));
            _imgPattern.SetNativeSize();

            _imgScoreIcon.sprite = Resources.Load<Sprite>(GetMusicResouce("ui_ranking_note"));
            _imgScoreIcon.SetNativeSize();


            _imgTennisLine.gameObject.SetActive(false);

            _imgIconCover.sprite = Resources.Load<Sprite>("UI/UI07_music/ui_music_1");
            _imgIconCover.gameObject.SetActive(true);
        }
        else if (UIminiRankingMgr.instance.rankType == UIminiRankingMgr.RankType.TENNIS)
        {
            _imgBg.sprite = Resources.Load<Sprite>(GetTennisResouce(isPlayer ? "ui_tennis_playerbg" : "ui_tennis_boxbg"));
            _imgPattern.sprite = Resources.Load<Sprite>(GetTennisResouce("ui_tennis_paper_tennis"));
            _imgPattern.SetNativeSize();

            _imgScoreIcon.sprite = Resources.Load<Sprite>(GetTennisResouce("ui_tennis_cup"));
            _imgScoreIcon.SetNativeSize();


            _imgTennisLine.gameObject.SetActive(true);

            _imgIconCover.sprite = Resources.Load<Sprite>("UI/UI06_tennis/ui_tennis_list_pic2");
            _imgIconCover.gameObject.SetActive(true);
        }
        else
        {
            // TOTAL or any other type leaves every sprite as it was and only logs.
            Debug.LogError("UIminiRankingMgr rankType is " + UIminiRankingMgr.instance.rankType);
        }
    }


    public void SetPlayerName(string s)
    {
        _txtName.text = s;
    }

    public void SetOrder(int order)
    {
        // Ranks of 0 or below show "----". The player's fallback row from ReceivedRankingData has
        // rank 0 and still reaches SetOrderIcon's default branch.
        if (order <= 0)
        {
            _txtOrder.text = "----";
        }
        else
        {
            _txtOrder.text = order.ToString();
        }

        if (UIminiRankingMgr.instance.rankType == UIminiRankingMgr.RankType.TENNIS)
        {
            SetOrderIcon(order, GetTennisResouce(TENNIS_RANK_GOLD_BG), GetTennisResouce(TENNIS_RANK_SILVER_BG), GetTennisResouce(TENNIS_RANK_COPPER_BG), GetTennisResouce("ui_tennis_brand"));
        }
        else
        {
            SetOrderIcon(order, GetMusicResouce(MUSIC_RANK_GOLD_BG), GetMusicResouce(MUSIC_RANK_SILVER_BG), GetMusicResouce(MUSIC_RANK_COPPER_BG), GetMusicResouce("ui_ranking_brand"));
        }
    }

    private void SetOrderIcon(int order, string firstAsset, string secendAsset, string thirdAsset, string otherAsset)
    {
        // Ranks 1, 2 and 3 get the gold, silver and copper sprites and show the order background.
        // Every other rank, 0 and negatives included, gets the plain brand with the background
        // hidden.
        switch (order)
        {
            case 1:
                _imgOrder.sprite = Resources.Load<Sprite>(firstAsset);
                _imgOrderBg.gameObject.SetActive(true);
                break;
            case 2:
                _imgOrder.sprite = Resources.Load<Sprite>(secendAsset);
                _imgOrderBg.gameObject.SetActive(true);
                break;
            case 3:
                _imgOrder.sprite = Resources.Load<Sprite>(thirdAsset);
                _imgOrderBg.gameObject.SetActive(true);
                break;
            default:
                _imgOrder.sprite = Resources.Load<Sprite>(otherAsset);
                _imgOrderBg.gameObject.SetActive(false);
                break;

        }

        _imgOrder.SetNativeSize();

        // Only tennis moves the top three to TENNIS_BRAND_POS; music always uses the ORIGINAL
        // positions.
        if (UIminiRankingMgr.instance.rankType == UIminiRankingMgr.RankType.TENNIS)
        {
            if (order >= 1 && order <= 3)
            {
                _imgOrder.rectTransform.anchoredPosition3D = TENNIS_BRAND_POS;
                _txtOrder.rectTransform.anchoredPosition3D = TENNIS_BRAND_TXT_POS;
            }
            else
            {
                _imgOrder.rectTransform.anchoredPosition3D = ORIGINAL_BRAND_POS;
                _txtOrder.rectTransform.anchoredPosition3D = ORIGINAL_BRAND_TXT_POS;
            }
        }
        else
        {
            _imgOrder.rectTransform.anchoredPosition3D = ORIGINAL_BRAND_POS;
            _txtOrder.rectTransform.anchoredPosition3D = ORIGINAL_BRAND_TXT_POS;
        }

    }

    public void SetScore(int score)
    {
        _txtScore.text = score.ToString();
    }

    public void SetFbIcon(Texture2D tex)
    {
        // Turns the image white again after the grey placeholder tint, and hides the cover now
        // that a real picture is shown.
        _imgFbIcon.color = Color.white;
        _imgFbIcon.sprite = Utils.TextureToSprite(tex);
        _imgIconCover.gameObject.SetActive(false);

    }

    public void SetFbIcon(string FBID)
    {
        // Resets to the grey placeholder first, so a reused row never keeps the previous entry's
        // picture while the new one loads.
        _imgFbIcon.color = Color.gray;
        _imgFbIcon.sprite = null;
        _imgIconCover.gameObject.SetActive(true);
        // Stopping the old coroutine keeps a late download for an earlier entry from overwriting
        // this one.
        if (downloadIcon != null)
        {
            StopCoroutine(downloadIcon);
            downloadIcon = null;
        }

        // An empty or null id leaves the placeholder and starts no download.
        if (string.IsNullOrEmpty(FBID))
        {
            return;
        }

        downloadIcon = DownloadFbIcon(FBID);
        StartCoroutine(downloadIcon);
    }

    private IEnumerator DownloadFbIcon(string FBID)
    {
        // Asks the Facebook Graph API for the id's square profile picture and polls isDone once
        // per frame.
        WWW www = new WWW("https://graph.facebook.com/" + FBID + "/picture?type=square");
        while (!www.isDone) yield return null;
        // On success the texture goes through SetFbIcon(Texture2D); on error the message is logged
        // and the grey placeholder stays.
        if (string.IsNullOrEmpty(www.error))
        {
            SetFbIcon(www.texture);
        }
        else
        {
            Debug.LogError(www.error);
        }

    }

    private string GetMusicResouce(string s)
    {
        return string.Format("{0}{1}", UIminiRankingMgr.MUSIC_ASSET_PATH, s);
    }

    private string GetTennisResouce(string s)
    {
        return string.Format("{0}{1}", UIminiRankingMgr.TENNIS_ASSET_PATH, s);
    }
}
