/*
 * Shows one quest for a pet in an animated popup, sets its text, icons and buttons, and lets the
 * player claim the reward, go to the quest's target, or skip it. SetMission is the entry point: it
 * stores the pet id in _pid, asks QuestManager for that pet's current quest, and either fills the
 * view through SetQuestInfo or posts a notice and dismisses. Claim and skip both finish the quest
 * through QuestManager, then check a PlayerPrefs flag so the all-compulsory-finished alert appears
 * only once. For feed-by-group quests SetQuestInfo fills a list of sprite names that Update cycles
 * through. show and dismiss chain scale and fade tweens before calling showCallBack or
 * hideCallBack.
 */
using System.Collections.Generic;
using Donku.Quest.Controller;
using UnityEngine;
using Core.System;
using UnityEngine.UI;
using System;
using Donku.Quest.Model;
using DG.Tweening;

public class DonkuMissionHUD : HUD
{
	/// <summary>
	/// Root of every child path looked up in Awake; Bg itself is scaled by show and dismiss, while
	/// this container is faded.
	/// </summary>
	const string basePath = "Bg/Container";

	RectTransform contentTrans;
	CanvasGroup container;
	Button btnClose;
	Text txtMission;
	Text txtItemCount;
	Text txtExp;
	Text txtMoney;
	Text txtYes;
	Text txtNo;
	Image imgDonkuIcon;
	Image imgItemIcon;
	Image imgMoney;
	Button btnClaim;
	Button btnYES;
	Button btnNo;
    Donku.Quest.Model.DonkuQuest displayingQuest;
    Button btnGo;
    Text txtClaim;

    /// <summary>
    /// Seconds left until Update swaps the item icon; it starts at 0, so the first swap happens on
    /// the first Update that sees a feed-by-group quest.
    /// </summary>
    float dt;
    int curIdx;
    /// <summary>
    /// Holds -1 until SetMission stores the pet id, so noticeQuestSelectedFarm called before that
    /// reports -1 to checkQuestCondition.
    /// </summary>
    int _pid = -1;
    /// <summary>
    /// Filled only by SetQuestInfo for FeedFoodByGroup quests and read by Update through curIdx.
    /// </summary>
    List<string> sprs = new List<string>();
    float ReplaceDuration = 1f;

	/// <summary>
	/// Resolves every child component by path and wires the buttons before base.Awake. Yes and Skip
	/// start hidden; SetQuestInfo shows them only for unfinished BuyEgg quests from the Donku pool.
	/// </summary>
	public override void Awake()
	{
		contentTrans = GetComp<RectTransform>("Bg");
		container = GetComp<CanvasGroup>(basePath);

		btnClose = GetComp<Button>(basePath + "/BtnClose");
		btnClose.onClick.AddListener(() => {
			McAppController.instance.SEManager.PlaySE("cancel");
			dismiss();
		});
        
        txtClaim = GetComp<Text>(basePath + "/btnClaim/Text");

		txtMission = GetComp<Text>(basePath + "/Mission/Text");
		txtItemCount = GetComp<Text>(basePath + "/FoodBg/CountBg/Text");
		txtExp = GetComp<Text>(basePath + "/Reward/Left/imgExp/Text");
		txtMoney = GetComp<Text>(basePath + "/Reward/Right/imgMoney/Text");
		imgMoney = GetComp<Image>(basePath + "/Reward/Right/imgMoney");

        btnGo = GetComp<Button>(basePath + "/FoodBg");

		btnYES = GetComp<Button>(basePath + "/BtnYes");
		btnNo = GetComp<Button>(basePath + "/BtnSkip");

		txtYes = GetComp<Text>(basePath + "/BtnYes/Text");
		txtNo = GetComp<Text>(basePath + "/BtnSkip/Text");

		imgItemIcon = GetComp<Image>(basePath + "/FoodBg/icon");
		imgDonkuIcon = GetComp<Image>(basePath + "/DonkuIcon");

		btnClaim = GetComp<Button>(basePath + "/btnClaim");
		btnClaim.onClick.AddListener(() =>
		{
			OnClickClaim();
		});

        // The food panel acts as the Go button: it forwards to QuestManager and closes at once
        // through hideCallBack, without the dismiss tween.
        btnGo.onClick.AddListener(() => {
            
            QuestManager.Instance.OnClickGO();
            hideCallBack();
        });

		// Skip finishes the quest through OnClickIgnore, which grants no reward, then closes.
		btnNo.onClick.AddListener(() => {
			OnClickIgnore();
			hideCallBack();
		});
		btnYES.onClick.AddListener(() => {
			OnClickClaim();
		});

		txtYes.text = LanguageMgr.getText("common/alert/yes");
		txtNo.text = LanguageMgr.getText("common/alert/no");
		btnYES.gameObject.SetActive(false);
		btnNo.gameObject.SetActive(false);

		base.Awake();
	}

    /// <summary>
    /// obj must be a boxed int item id, since the unboxing cast throws for any other type. Money is
    /// used when Cost is positive, otherwise gems with CostGem: for Cost 0 and CostGem 5 the check
    /// and the payment are both 5 gems.
    /// </summary>
    public void noticeQuestSelectedFarm(object obj)
    {
        var i = (int)obj;
        var food = StaticDataManager.Instance.GetItemData(i);

        if (!PlayerDataManager.Instance.PlayerData.CheckPurchaseItem(food.Cost > 0 ? McDef.ItemType.kSpecialMoney : McDef.ItemType.kSpecialGems, food.Cost > 0 ? food.Cost : food.CostGem))
            return;

        // Payment, achievement, quest progress and analytics happen only if planting succeeds, so
        // a failed plant charges nothing.
        if (FarmGrowablePlaceholder.Plant(food.ID))
        {
            PlayerDataManager.Instance.PlayerData.Pay(food.Cost > 0 ? McDef.ItemType.kSpecialMoney : McDef.ItemType.kSpecialGems, food.Cost > 0 ? food.Cost : food.CostGem);
            AchievementController.Instance.DoAcheivement((int)AchievementController.AchievementCatagory.kAchCatagoryBuyingFacility, 0, new object[] { food.ID, 1f });
            QuestManager.Instance.checkQuestCondition((int)DonkuQuestCatagory.BuyFacility, _pid, food.ID);
            AnalyticsManager.Log("PLAYER_BUY_ITEM", food.ID.ToString());
            AnalyticsManager.LogAC("PLAYER_BUY_ITEM", food.ID.ToString());
        }
    }

	override public void Start()
	{
		base.Start();
		InitImage();
	}

	private void InitImage()
	{
		GetComp<Image>("Bg/Container/Reward/Left/imgExp").sprite = CCSpriteController.Instance.getSpriteByName("sp008");
	}

	/// <summary>
	/// Ends the quest with no reward; with no quest displayed it does nothing.
	/// </summary>
	private void OnClickIgnore()
	{
        if (displayingQuest != null)
        {
            QuestManager.Instance.FinishQuest(_pid, displayingQuest);
            AllCompulsoryFinish();
        }
	}

	/// <summary>
	/// The claim button is disabled first. A finished, unclaimed quest pays out; any other quest is
	/// treated like Go. hideCallBack runs in every case, even with no quest.
	/// </summary>
	private void OnClickClaim()
	{
		btnClaim.interactable = false;
        if (displayingQuest != null)
        {
            if (!displayingQuest.IsClaimed && displayingQuest.checkIsDone())
            {
                McBuff b = new McBuff();
                // Each Range has equal bounds, so the pet receives exactly the quest's Money, XP
                // and Gems.
                b.Money = new Range(displayingQuest.Money, displayingQuest.Money);
                b.Xp = new Range(displayingQuest.XP, displayingQuest.XP);
                b.Gem = new Range(displayingQuest.Gems, displayingQuest.Gems);

                PlayerDataManager.Instance.PlayerData.GetPetByID(_pid).CalcAttribute(b, 1f, 1f);

                QuestManager.Instance.FinishQuest(_pid, displayingQuest);
                OnClaimCheckTip(displayingQuest);
                AllCompulsoryFinish();
            }
            else
            {
                QuestManager.Instance.OnClickGO();
            }
        }
		hideCallBack();
	}

	/// <summary>
	/// The first tip starts for any quest whose Id is at least TUTORIAL_END_ID minus one; with a
	/// setting of 20, quest 19 and later trigger it.
	/// </summary>
	void OnClaimCheckTip(DonkuQuest q)
	{
		if (q.Id >= GDSetting.datas["TUTORIAL_END_ID"]-1)
		{
			TipsMgr.instance.StartFirstTip();
		}
	}

	void AllCompulsoryFinish()
	{
		// The flag is saved before the alert is created, so the alert shows once per PlayerPrefs
		// store even if creating it fails.
		if (QuestManager.Instance.IsFinishCompusoloryMission() && !IsShowedCompulosry())
		{
			saveShowedCompulosry();
			HUDController.createHUD(string.Empty, LanguageMgr.getText("common/alert/143"), HUD.HUDType.kConfirm, (Dictionary<string, object>)null).show();
		}
	}

	bool IsShowedCompulosry()
	{
		// Stored as an int because PlayerPrefs has no bool type; any nonzero value reads as true.
		return System.Convert.ToBoolean(PlayerPrefs.GetInt("AllCompulsoryFinish", 0));
	}

	void saveShowedCompulosry()
	{
		PlayerPrefs.SetInt("AllCompulsoryFinish", 1);
		PlayerPrefs.Save();
	}

	private void displayNext()
	{
		// Passes the shown quest's Code to SetMission, which treats it as the pet id.
		SetMission(displayingQuest.Code);
	}

	public void SetMission(int pid)
	{
		_pid = pid;
		displayingQuest = (DonkuQuest)QuestManager.Instance.getCurrentQuest(pid);
		if(displayingQuest != null){
			SetQuestInfo(_pid, displayingQuest);
        }
        else
        {
            NotificationHelper.Instance.notice("Event/AllQuestFinished");
            dismiss();
        }
	}

	/// <summary>
	/// The done state drives the view: the close button is hidden, Go is disabled and the claim
	/// label reads claim instead of go.
	/// </summary>
	private void SetQuestInfo(int petInstanceID,Donku.Quest.Model.DonkuQuest quest)
	{
		Debug.Log("Display Quest "+displayingQuest.Id);

		btnClose.gameObject.SetActive(!quest.checkIsDone());
        btnGo.interactable = !quest.checkIsDone();
        txtClaim.text = quest.checkIsDone() ? LanguageMgr.getText("common/claim") : LanguageMgr.getText("common/go");

		btnClaim.image.color = Color.white;
#region mission
		string suffix = quest.checkIsDone() ? "_end" : string.Empty;

		// A non-empty Content is used as the text key, else the category key; "_end" is appended
		// when done. For example, Content "q_a" when done gives "q_a_end", and empty Content with
		// category 3 not done gives "quest/category/3".
		txtMission.text = quest.Content.Length > 0 ? 
			LanguageMgr.getText(String.Format("{0}{1}",quest.Content,suffix)) :
			LanguageMgr.getText("quest/category/"+displayingQuest.Catagory+suffix);
#endregion

#region bottom
		// The 000 format pads to three digits without truncating: 5 gives "+005", 1234 gives
		// "+1234".
		txtExp.text = string.Format("+{0:000}",quest.XP);
		// Money wins over gems: the money sprite and amount show when Money is positive, otherwise
		// the gem sprite and Gems. The icon is hidden only when both are zero.
		imgMoney.sprite = quest.Money > 0 ? CCSpriteController.Instance.getSpriteByName("sp002") : CCSpriteController.Instance.getSpriteByName("sp009");
		txtMoney.text =  string.Format("+{0:000}",quest.Money > 0 ? quest.Money : quest.Gems);
		imgMoney.gameObject.SetActive(quest.Money > 0 || quest.Gems > 0);
		// Progress comes from the first condition only, padded to two digits: 3 of 10 gives "03 /
		// 10".
		txtItemCount.text = string.Format("{0:00} / {1:00}",displayingQuest.GetCondition(0).CurDoneTime,displayingQuest.GetCondition(0).DoneTime);

		imgItemIcon.sprite = CCSpriteController.Instance.getSpriteByName(McUtils.GetItemSpriteName(quest.GetCondition(0).Itemid));
		imgDonkuIcon.sprite = StaticDataManager.Instance.getPetModelTexture(PlayerDataManager.Instance.PlayerData.GetPetByID(petInstanceID).PID).TennisSprite;
#endregion

		// Only BuyEgg changes which of Yes, Skip and Claim are visible; for other categories they
		// keep the state left by Awake or an earlier call.
		switch(quest.Catagory)
		{
        case (int)DonkuQuestCatagory.BuyEgg:
            if (quest.DonkuQuestPool == DonkuQuestPool.Donku)
            {
                if (quest.checkIsDone())
                {
                    btnYES.gameObject.SetActive(false);
                    btnNo.gameObject.SetActive(false);
                    btnClaim.gameObject.SetActive(true);
                }
                else
                { 
                    btnYES.gameObject.SetActive(true);
                    btnNo.gameObject.SetActive(true);
                    btnClaim.gameObject.SetActive(false);
                }
            }
            else
            {
                btnYES.gameObject.SetActive(false);
                btnNo.gameObject.SetActive(false);
                btnClaim.gameObject.SetActive(true);
            }
            break;
		case 6:
		case 10:
		case 11:
			imgItemIcon.sprite = CCSpriteController.Instance.getSpriteByName(McUtils.GetItemSpriteName(quest.GetCondition(0).Itemid));
			break;
		case (int)DonkuQuestCatagory.UsingFacility:
			// An item id equal to the vegetable group shows a fixed group sprite instead of one
			// item's sprite.
			if (quest.GetCondition(0).Itemid == (int)McDef.ItemType.kVegetableGroup) {
				imgItemIcon.sprite = CCSpriteController.Instance.getSpriteByName("b902");
			} else {
				imgItemIcon.sprite = CCSpriteController.Instance.getSpriteByName(McUtils.GetItemSpriteName(quest.GetCondition(0).Itemid));
			}
			break;
		case (int)DonkuQuestCatagory.Shower:
			if (quest.GetCondition(0).Itemid == (int)McDef.ItemType.kVegetableGroup) {
				imgItemIcon.sprite = CCSpriteController.Instance.getSpriteByName("b902");
			} else {
				imgItemIcon.sprite = CCSpriteController.Instance.getSpriteByName(McUtils.GetItemSpriteName(quest.GetCondition(0).Itemid));
			}
			break;
		// The icon set above stays until Update's first swap, which then shows these group foods
		// in turn.
		case (int)DonkuQuestCatagory.FeedFoodByGroup:
			sprs.Clear();
			List<Food> inst = StaticDataManager.Instance.getFoodsByGroup(quest.GetCondition(0).Itemid);
			foreach(var r in inst)
			{
				sprs.Add(McUtils.GetItemSpriteName(r.ID));
			}
			break;
		}
	}

	/// <summary>
	/// curIdx advances and wraps: with three sprites and curIdx 2, Min(3, 3) gives 3, which equals
	/// Count and resets to 0. curIdx starts at 0, so the first swap shows the second sprite.
	/// </summary>
	void Update()
	{
		if(displayingQuest != null){
			if(displayingQuest.Catagory == (int)DonkuQuestCatagory.FeedFoodByGroup)
			{
				dt -= Time.deltaTime;
				if(dt < 0)
				{
					curIdx = Mathf.Min(curIdx+1,sprs.Count);
					if(curIdx == sprs.Count)
					{
						curIdx = 0;
					} 
					imgItemIcon.sprite = CCSpriteController.Instance.getSpriteByName(sprs[curIdx]);
					dt = ReplaceDuration;
				}
			}
		}
	}

	/// <summary>
	/// The panel grows from zero height for 0.3 s after a 0.2 s delay, then fades in for 0.3 s;
	/// showCallBack fires only after both, about 0.8 s in total.
	/// </summary>
	public override void show()
	{
		this.gameObject.SetActive(true);
		contentTrans.localScale = new UnityEngine.Vector3(1, 0, 1);
		container.alpha = 0;
		contentTrans.DOScaleY(1, 0.3f).SetDelay(0.2f).SetEase(Ease.InExpo).OnComplete(() =>
			{
				container.DOFade(1, 0.3f).SetEase(Ease.InSine).OnComplete(() =>{
					showCallBack();
				});
			});
	}

	/// <summary>
	/// Reverses show: it fades out first, then collapses the height, and calls hideCallBack at the
	/// end.
	/// </summary>
	public override void dismiss()
	{
		container.DOFade(0, 0.3f).SetEase(Ease.InSine).OnComplete(() =>
		{
			contentTrans.DOScaleY(0, 0.3f).SetDelay(0.2f).SetEase(Ease.OutExpo).OnComplete(() => {
				hideCallBack();
			});
		});
	}
}
