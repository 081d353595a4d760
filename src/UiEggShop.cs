/*
 * Runs the egg shop scene. Six fixed egg slots show one page of the egg shop list; the player
 * picks an egg and confirms, and the purchase plays that egg's animation and then the layout
 * Animator before switching to EggScene. Awake collects the slots from scene objects named
 * eggPos0–5 and cost0–5 and sends their clicks to OnSelectEgg, and Start wires the buttons and
 * loads the first page. ReloadEgg binds each slot to a data index and clears the selection. The
 * purchase runs BuyEgg, then UiEggShopEgg.PlayAnimation, PlayLayoutAnimation, WaitLayoutAnim and
 * GotoEggScene, and btnSkip can jump straight to the last step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class UiEggShop : FENSALIXScene {

    RectTransform layout;
    UICustomButtonBase btnBack;
    Button btnBuyEgg, btnSkip;
    Button btnPre, btnNext;
    List<UiEggShopEgg> eggs = new List<UiEggShopEgg>();
    const int EGG_ON_PAGE = 6;
    UiEggShopEgg selectEgg = null;
    int currentPage = 0;
    int maxPage = 1;
    Animator layoutAnim;

    /// <summary>
    /// Egg shop entries, indexed by each slot's idx; refreshed by every ReloadEgg.
    /// </summary>
    List<EggShopData> data;

    void Awake()
    {
        base.Awake();

        btnPre = this.GetComp<Button>("Layout/btnPre");
        btnNext = this.GetComp<Button>("Layout/btnNext");
        btnBack = this.GetComp<UICustomButtonBase>("Layout/backBtn");
        btnBuyEgg = this.GetComp<Button>("Layout/cover/tube/btnBg/btnBuy");
        btnSkip = this.GetComp<Button>("btnSkip");
        btnSkip.gameObject.SetActive(false);
        layout = this.GetComp<RectTransform>("Layout");
        layoutAnim = layout.GetComponent<Animator>();

        for(int i = 0; i < EGG_ON_PAGE; ++i)
        {
            // Uses GameObject.Find, so the scene must contain active objects named eggPos0 to
            // eggPos5 and cost0 to cost5, or this line fails.
            eggs.Add(ShortCut.GetComp<UiEggShopEgg>(GameObject.Find("eggPos" + i.ToString()).transform, "egg"));
            eggs[i].SetTextCost(GameObject.Find("cost" + i.ToString()).GetComponent<Text>());

            eggs[i].SetOnClickEgg(OnSelectEgg);
        }
    }
	// Use this for initialization
	void Start () {
        // Divides by EGG_ON_PAGE - 1, which is 5: 12 entries give ceil(2.4) = 3 pages. An empty
        // list gives 0 pages, which leaves both page buttons disabled.
        maxPage = (int)Mathf.Ceil(StaticDataManager.Instance.GetEggShopDataList().Count / (float)(EGG_ON_PAGE - 1));

        btnBack.SetOnClickCallback(delegate () {
            SceneManager.Instance.backScene();
        });

        // With nothing selected the click only plays a sound; otherwise a yes/no alert appears,
        // and only button 1 goes on to BuyEgg.
        btnBuyEgg.onClick.AddListener(delegate () {

            McAppController.instance.SEManager.PlaySE("button_click");

            if (selectEgg != null)
            {
                HUD hud = HUDController.createHUD("", LanguageMgr.getText("common/alert/118"), HUD.HUDType.kTrueFalse);
                hud.OnAlertButtonDidClickEvent += delegate (HUD name, int button) {
                    if (button == 1)
                    {
                        BuyEgg();
                    }
                };
            }
        });

        btnSkip.onClick.AddListener(delegate () {
            SkipAnimation();
        });

        btnPre.onClick.AddListener(delegate () {
            ChangePage(-1);
        });

        btnNext.onClick.AddListener(delegate () {
            ChangePage(1);
        });

        ReloadEgg();
        UpdatePageBtn();
    }

    private void ChangePage(int amount)
    {
        // An out-of-range step leaves the page unchanged, but the reload below still runs and
        // clears the selection.
        if (currentPage + amount >= 0 && currentPage + amount < maxPage)
            currentPage += amount;

        UpdatePageBtn();
        ReloadEgg();
    }

    private void UpdatePageBtn()
    {
        btnPre.interactable = (currentPage > 0);
        btnNext.interactable = (currentPage < maxPage - 1);

        if (currentPage > 0)
            btnPre.image.color = Color.white;
        else
            btnPre.image.color = Color.gray;

        if (currentPage < maxPage - 1)
            btnNext.image.color = Color.white;
        else
            btnNext.image.color = Color.gray;
    }

    private void BuyEgg()
    {
        // Check enough coin
        if (!PlayerDataManager.Instance.PlayerData.checkEnoughMoney(data[selectEgg.idx].Cost))
        {
            NotificationHelper.Instance.notice("Event/CoinsNotEnoughEvent", null);
            return;
        }

        if (selectEgg != null)
        {
            // The purchase goes ahead with a free VIP slot or with fewer than 4 active pets;
            // otherwise an alert offers to open the main game shop popup.
            if(PlayerDataManager.Instance.PlayerData.HasFreeVIPSlots() || PlayerDataManager.Instance.PlayerData.ActivePetList.Count() < 4)
            {
                // The skip button appears only while the purchase animation chain is running.
                btnSkip.gameObject.SetActive(true);
                selectEgg.PlayAnimation(PlayLayoutAnimation);
            }
            else
            {
                btnSkip.gameObject.SetActive(false);

                HUD hud = HUDController.createHUD("", LanguageMgr.getText("common/alert/119"), HUD.HUDType.kConfirm);
                hud.OnAlertButtonDidClickEvent += delegate (HUD name, int button) {
                    SceneManager.Instance.replaceScene("MainGameScene", Utils.dictionaryWithKeyValues("shopPopup", new[] { 904 }));
                };

                TutorialMgr.instance.CheckFirstRunTutorial(McDef.TutorialId.barn);
            }
        }
    }

    private void SkipAnimation()
    {
        if (selectEgg != null)
        {
            selectEgg.SkipAnimation();
            
            // Stops WaitLayoutAnim so GotoEggScene cannot run a second time after this direct
            // call.
            StopAllCoroutines();
            GotoEggScene();
        }
    }

    private void PlayLayoutAnimation(UiEggShopEgg egg)
    {
        layoutAnim.SetBool("play", true);
        StartCoroutine(WaitLayoutAnim());
    }

    private IEnumerator WaitLayoutAnim()
    {
        // Waits for the length of the current state on layer 0, read in the same frame the "play"
        // flag is set.
        yield return new WaitForSeconds(layoutAnim.GetCurrentAnimatorStateInfo(0).length);
        GotoEggScene();
    }

    private void GotoEggScene()
    {
        AnalyticsManager.Log("HOKU_BUY_EGG", data[selectEgg.idx].DonkuId.ToString());
        AnalyticsManager.LogAC("HOKU_BUY_EGG", data[selectEgg.idx].DonkuId.ToString());

        // The cost is passed along to EggScene; this class does not take money itself.
        SceneManager.Instance.replaceScene("EggScene", Utils.dictionaryWithKeyValues(
                "currentpet", "101",
                "evolutedpet", selectEgg.DonkuPID,
                "nextscene", "MainGameScene",
                "cost", data[selectEgg.idx].Cost
             ));
    }

    private void ReloadEgg()
    {
        selectEgg = null;
        data = StaticDataManager.Instance.GetEggShopDataList();
        List<McPetData> donkuData = StaticDataManager.Instance.getAllDonkus();

        for (int i = 0; i < EGG_ON_PAGE; ++i)
        {
            // Slot data index is page times 6 plus the slot: page 1, slot 2 gives idx 8.
            int idx = currentPage * EGG_ON_PAGE + i;
            eggs[i].idx = idx;
            
            if (idx < data.Count)
            {
                // Finds the pet whose ID matches the entry's DonkuId. If none matches, DonkuPID
                // keeps the value from an earlier page.
                foreach(McPetData p in donkuData)
                {
                    if(p.ID == data[idx].DonkuId)
                    {
                        eggs[i].DonkuPID = p.Code;
                        break;
                    }
                }

                eggs[i].ApplyCost(data[idx].Cost);
                eggs[i].ApplyIcon(data[idx].DonkuSrc);
                eggs[i].SetSetect(false);
                eggs[i].SetActive(true);
            }
            else
            {
                // Hides the slot together with its cost label.
                eggs[i].SetActive(false);
            }
        }
    }

    private void OnSelectEgg(UiEggShopEgg egg)
    {
        // Reselecting the same egg deselects it and then selects it again, which restarts its bob.
        if (selectEgg != null)
        {
            selectEgg.SetSetect(false);
        }

        selectEgg = egg;
        selectEgg.SetSetect(true);
    }

	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Takes no scene parameters.
    /// </summary>
    public override void onSceneLoaded(Dictionary<string, object> data)
    {
    }
}
