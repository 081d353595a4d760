/*
 * Builds the trophy list popup. On Awake it gathers achievements from the achievement controller
 * into one ordered list, and a one-column vertical grid view reads that list through the
 * data-source and delegate callbacks. Clicks are handled by category: categories 7 to 11 open a
 * game link, a friend invite, the store page, a rewarded ad or the shop. Any other category pays
 * out a coin reward once it is done. show and dismiss animate the panel in and out with tweens,
 * then report through showCallBack and hideCallBack.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using UnityEngine.UI;
using DG.Tweening;

public class AcheivementListHUD : HUD, IGridViewDataSourceDelegate, IGridViewDelegate {

    private RectTransform contentTrans;
    private CanvasGroup container;
    private Button btnClose;
    private GridView gridview;

    /// <summary>
    /// Display order of the grid, where grid index i shows datasources[i]. InitDataSources fills it
    /// once, in Awake.
    /// </summary>
    private List<BaseAchievement> datasources = new List<BaseAchievement>();
    int lastAdvertiseIdx = 0;
    /// <summary>
    /// Cell of the most recent video-ad click; the ad callback redraws this cell when the ad ends.
    /// </summary>
    private AchievementItemGrid lastClickVideoAch;

    public override void Awake() {
        contentTrans = GetComp<RectTransform>("Bg");
        container = GetComp<CanvasGroup>("Bg/Container");
        btnClose = GetComp<Button>("Bg/Container/BtnClose");
        btnClose.onClick.AddListener(() => {
            McAppController.instance.SEManager.PlaySE("cancel");
            dismiss();
        });
        gridview = GetComp<GridView>("Bg/Container/Content/UI_GridView");

        // The list is filled here, before Start registers the delegates and calls reloadData, so
        // the first load already sees every entry.
        InitDataSources();
        base.Awake();
    }

    public override void Start() {
        base.Start();
        // The delegates are set before reloadData, because the grid asks them for the item count
        // and for each cell.
        gridview.setDataSourceDelegate(this);
        gridview.setGridViewDelegate(this);

        gridview.setEdgeFadeing(false);

        gridview.paddingSize = new Vector2(20, 0);

        gridview.Direction = GridViewDirection.GridViewDirection_Vertical;

        gridview.Column = 1;

        gridview.EnableAutoScroll = true;

        gridview.reloadData();

        InitLang();
    }

    void InitLang() {
        GetComp<UnityEngine.UI.Text>("Bg/Container/Top/Text").text = LanguageMgr.getText("common/trophies");
    }

    /// <summary>
    /// List order is offer entries, then invite entries, then rate and game entries that are not
    /// done yet, then video entries matching VIDEO_ID, then the remaining unclaimed achievements
    /// sorted by SortData.
    /// </summary>
    void InitDataSources() {

        List<BaseAchievement> collect = AchievementController.Instance.FilterAchievement(AchievementController.AchievementCatagory.kAchCatagoryOFFER);
        datasources.AddRange(collect);

        List<BaseAchievement> invite = AchievementController.Instance.FilterAchievement(AchievementController.AchievementCatagory.kAchCatagoryINVITE);
        datasources.AddRange(invite);

        List<BaseAchievement> rate = AchievementController.Instance.FilterAchievement(AchievementController.AchievementCatagory.kAchCatagoryRATE);
        foreach (BaseAchievement a in rate) {
            if (!a.IsDone) {
                datasources.Add(a);
            }
        }

        List<BaseAchievement> game = AchievementController.Instance.FilterAchievement(AchievementController.AchievementCatagory.kAchCatagoryGAME);
        foreach (BaseAchievement a in game) {
            // Every GAME entry is cast to ForeverAchievement; entries with no link or already done
            // are left out.
            ForeverAchievement forev = (ForeverAchievement)a;
            if (!string.IsNullOrEmpty(forev.GameLink) && !forev.IsDone) {
                datasources.Add(forev);
            }
        }

        List<BaseAchievement> video = AchievementController.Instance.FilterAchievement(AchievementController.AchievementCatagory.kAchCatagoryVIDEO);
        // Only video achievements whose itemID extra data equals VIDEO_ID written as text are
        // kept; the comparison is between strings.
        datasources.AddRange(video.Where(d => { return d.Data.AdditionalDatas["itemID"] == AchievementController.VIDEO_ID.ToString(); }));

        // Index of the last category entry; with an empty list Count - 1 is -1, so it is clamped
        // to 0.
        lastAdvertiseIdx = datasources.Count - 1;

        if (lastAdvertiseIdx < 0) {
            lastAdvertiseIdx = 0;
        }

        /*
         * 1. GET = 0      DONE = 0       움직임 X
         * 2. GET = 0      DONE = 1       제일 앞으로
         * 3. GET = 1      DONE = 1       제일 뒤로
         * 순서의 칼럼들은 그룹화
         * Order 에 의해서 2차 정렬!
         * 나머지는 제일 마지막에 0.
         */
        List<BaseAchievement> lastList = AchievementController.Instance.GetAll();
        List<BaseAchievement> killMonster = new List<BaseAchievement>();
        foreach (BaseAchievement a in lastList) {
            // Categories 6 to 11 are left out of this tail, as are achievements already claimed,
            // so it holds only ordinary achievements still waiting to be earned or claimed.
            if (a.Data.Category != 6 && a.Data.Category != 7 && a.Data.Category != 8 && a.Data.Category != 9 && a.Data.Category != 10 && a.Data.Category != 11 && !a.IsGet) { killMonster.Add(a); }
        }
        datasources.AddRange(SortData(killMonster));
    }

    List<BaseAchievement> SortData(List<BaseAchievement> list) {
        // Unclaimed entries come first, then done before not done, then ascending Data.Order.
        // Example: A (done, Order 3), B (not done, Order 1) and C (done, Order 1) come out as C,
        // A, B. The only caller passes unclaimed items, so the first key never separates them.
        return list = list.OrderBy(b => { return b.IsGet; }).ThenByDescending(b => { return b.IsDone; }).ThenBy(b => { return b.Data.Order; }).ToList();
    }

    private void CheckData(int idx, ref int doneIdx, ref int gotIdx) {
        if (doneIdx > idx)
            return;
        if (gotIdx < idx)
            return;

        if (datasources[idx].IsDone) {
            if (!datasources[idx].IsGet) {
                SwitchData(doneIdx, idx);
                doneIdx++;
            }
            else {
                SwitchData(gotIdx, idx);
                gotIdx--;
            }
            CheckData(idx, ref doneIdx, ref gotIdx);
        }
    }

    void SwitchData(int a, int b) {
        BaseAchievement base_a = datasources[a];
        datasources[a] = datasources[b];
        datasources[b] = base_a;
    }

    void Update() {
    }

    public override void show() {

        // The object is activated first so the tweens can run; the panel starts collapsed to zero
        // height and fully transparent.
        this.gameObject.SetActive(true);

        contentTrans.localScale = new Vector3(1.0f, 0.0f, 1.0f);
        container.alpha = 0;

        // 타이틀 커지기.
        contentTrans.DOScaleY(1.0f, 0.3f).SetDelay(0.2f).SetEase(Ease.InExpo).OnComplete(() => {
            // 컨테이너 나타나기.
            container.DOFade(1.0f, 0.3f).SetEase(Ease.InSine).OnComplete(() => {
                // Runs after the 0.2 s delay, the 0.3 s scale-up and the 0.3 s fade have all
                // finished, about 0.8 s after show.
                showCallBack();
            });
        });
    }

    public override void dismiss() {

        // 컨테이너 사라지기.
        container.DOFade(0.0f, 0.3f).SetEase(Ease.InSine).OnComplete(() => {
            // 타이틀 작아지기.
            contentTrans.DOScaleY(0.0f, 0.3f).SetDelay(0.2f).SetEase(Ease.OutExpo).OnComplete(() => {
                // Reverse of show: a 0.3 s fade out, a 0.2 s wait and a 0.3 s collapse, then the
                // HUD is reported as hidden.
                hideCallBack();
            });
        });
    }

    public void gridViewItemDidLongPress(GridView gridview, GridViewItem cell, int idx) {
        // A long press does nothing beyond this range check.
        if (idx >= datasources.Count)
            return;
    }

    /// <summary>
    /// Handles the friend-invite result: each recipient newly recorded earns the configured invite
    /// reward, and the whole sum is paid as money.
    /// </summary>
    void InviteFdCallback(Facebook.Unity.IAppRequestResult result) {
        Debug.Log("InviteFdCallback " + result.RawResult);
        // A result carrying an error text pays nothing.
        if (!string.IsNullOrEmpty(result.Error))
            return;

        Debug.Log("facebook result " + result.RawResult);
        object toValue;
        string toId = null;
        if (result.ResultDictionary != null && result.ResultDictionary.TryGetValue("to", out toValue)) {
            toId = toValue as string;
        }

        if (!string.IsNullOrEmpty(toId)) {
            // The to value is read as a comma-separated list of ids.
            string[] splitTo = toId.Split(',');

            int addMoney = 0;
            Debug.Log("toid length" + splitTo.Length);
            for (int i = 0; i < splitTo.Length; i++) {
                Debug.Log("toId[i] " + splitTo[i]);
                // Only ids that AddInvitedFriend accepts add to the total. Example: to = a,b,c
                // with b rejected and a reward of 50 gives 100. Mathf.Abs keeps each step positive
                // even if the setting is negative.
                if (PlayerDataManager.Instance.PlayerData.AddInvitedFriend(splitTo[i])) {
                    addMoney += (int)Mathf.Abs(GDSetting.datas["FACEBOOK_INVITE_REWARD"]);
                }
            }

            // Money and the alert are given once for the whole batch, and nothing is shown when no
            // id was accepted.
            if (addMoney > 0) {
                PlayerDataManager.Instance.PlayerData.Money += addMoney;
                HUDController.Instance.pushHUD(HUDController.createHUD(string.Empty, String.Format(LanguageMgr.getText("common/alert/135"), addMoney)), true);
            }
        }
    }

    public void gridViewItemDidClick(GridView gridview, GridViewItem cell, int idx, Vector2 offset) {

        // The category decides the action; the final branch covers every category not named before
        // it.
        BaseAchievement data = datasources[idx];
        if (data.Data.Category == 7) {
            ForeverAchievement forev = (ForeverAchievement)data;
            // An unclaimed game pays coins as soon as its app is found installed; otherwise the
            // click opens the game link.
            if (!forev.IsGet && NativeUtils.IsAppInstalled(forev.BundleName)) {
                PlayerDataManager.Instance.PlayerData.Money += (int)Mathf.Abs(forev.Reward);
                AchievementController.Instance.GotReward(forev);
                forev.IsDone = true;
                HUDController.Instance.pushHUD(HUDController.createHUD(string.Empty, String.Format(LanguageMgr.getText("common/alert/135"), forev.Reward)),true);
                (cell as AchievementItemGrid).setContent(data);

            } else {
                Application.OpenURL(forev.GameLink);
            }
            (cell as AchievementItemGrid).ActiveGameNew(!forev.IsDone);
        } else if (data.Data.Category == 8) {
            Debug.Log("Invite friends");
            FacebookMgr.Instance.InviteFriend(new System.Action<Facebook.Unity.IAppRequestResult>(InviteFdCallback));
        } else if (data.Data.Category == 9) {
            // Opens this app's own store page, built from its bundle identifier.
            Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.bundleIdentifier);
        } else if (data.Data.Category == 10) {
            // AD 리워드 아이템.
            if (UnityAdsMgr.instance.isReady()) {
                // A finished video entry does nothing even when an ad is ready.
                if (!data.IsDone) {
                    UnityAdsMgr.instance.ShowRewardedAd((bool v) => {
                        // IsDone is checked again because the callback runs after the ad; a false
                        // v gives nothing.
                        if (!data.IsDone && v) {
                            // Counts one view for VIDEO_ID. When that finishes the cycle, the
                            // reward is paid in gems rather than money and OnCycleFinish is
                            // called.
                            data.CheckAchievement((int)AchievementController.AchievementCatagory.kAchCatagoryVIDEO, 0, new object[] { AchievementController.VIDEO_ID, 1 });
                            if (data.IsDone && !data.IsGet) {
                                PlayerDataManager.Instance.PlayerData.Gems += (int)Mathf.Abs(data.Reward);
                                AchievementController.Instance.GotReward(data);
                                ((VideoAchievement)data).OnCycleFinish();
                            }

                            // lastClickVideoAch is read when the callback runs, not when it is
                            // registered, so it sees the assignment below.
                            lastClickVideoAch.RefreshVideoView(data);
                        }
                    });

                    lastClickVideoAch = (AchievementItemGrid)cell;
                }
            }
            else {
                HUDController.Instance.pushHUD(HUDController.createHUD(string.Empty, LanguageMgr.getText("common/alert/129")), true);
            }
        }

        else if (data.Data.Category == 11) {
            // 쇼핑창 부르기
            HUD shopHUD = HUDController.createHUD(string.Empty, string.Empty, "ShopHUD", HUD.HUDType.kCustom);
            HUDController.Instance.pushHUD(shopHUD, true);
        }
        else if (data.IsDone && !data.IsGet) {
            // Ordinary achievements are claimed here only when done and not yet claimed; the cell
            // is then redrawn from data.IsGet.
            McAppController.instance.SEManager.PlaySE("button_click");
            // 획득.
            AchievementController.Instance.GotReward(data);
            PlayerDataManager.Instance.PlayerData.Money += (int)Mathf.Abs(data.Reward);

            HUDController.Instance.pushHUD(HUDController.createHUD(string.Empty, String.Format(LanguageMgr.getText("common/alert/111"), data.Reward)), true);

            (cell as AchievementItemGrid).setIsGet(data.IsGet);
        }
    }

    public void gridViewDidUpdateCell(GridView gridview, GridViewItem cell, int idx, Vector2 offset) {

    }

    public Vector2 gridViewDidCreateItemSize(GridView gridview) {
        // Every cell has the same fixed size.
        return new Vector2(490, 135);
    }

    public GridViewItem gridViewDidCreateItem(GridView gridview, int idx) {
        // A recycled cell is reused when the grid has one; otherwise a new one is made from the
        // prefab.
        AchievementItemGrid grid = (AchievementItemGrid)gridview.dequeGridItem();

        if (grid == null) {
            grid = GameObject.Instantiate(Resources.Load<AchievementItemGrid>("Prefab/AcheivementGrid"));
        }

        // An index past the list leaves the cell's content as it was.
        if (idx < datasources.Count) {
            BaseAchievement data = datasources[idx];
            grid.setContent(data);
        }

        return grid;
    }

    public int numberOfItems(GridView gridveiew) {
        // This count sets how many cells the grid asks for.
        return datasources.Count;
    }

    void OnDestory() {

    }

    void OnApplicationPause(bool pauseStatus) {
        // On return from the background (pauseStatus false) the grid reloads, so cells show
        // current state, for example after visiting an opened link.
        if (!pauseStatus) {
            gridview.reloadData();
        }
    }
}
