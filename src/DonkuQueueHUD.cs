/*
 * Shows up to four training slots for the farm facility passed to SetQueue, with a buff-icon list
 * built from that facility's buff attribute and, for facility ID 95 only, a rewarded-video button.
 * Awake must run first so that the child components exist before SetQueue fills them. SetQueue
 * subscribes to the player's pet-update event, and OnPetValueUpdated closes the popup when a pet
 * shown in a slot has its exercise time changed. The close button, a cell's add button (through
 * OnClickAddButton and the registered callback) and that pet update all end in dismiss, which
 * plays the closing animation and removes the subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DonkuQueueHUD : HUD
{
    /// <summary>
    /// Number of slot objects looked up in Awake; SetQueue hides any slot at or beyond the
    /// facility's MaxPeople, so a facility allowing more than four people still shows only four.
    /// </summary>
    private const int MAX_CELL = 4;
    private const string basePath = "Bg/Container";
    private RectTransform contentTrans;
    private CanvasGroup container;
    private Button btnClose;

    private Text txtDesc;
    private Text txtTitle;

    /// <summary>
    /// Indexed by slot, and each cell is given its own index in Awake.
    /// </summary>
    private DonkuQueueCell[] queueCell;

    /// <summary>
    /// Receives this HUD and the facility stored by the latest SetQueue call.
    /// </summary>
    public delegate void OnClickAddBtn(DonkuQueueHUD hud, FarmFacilityHandler selectingFacility);
    private OnClickAddBtn clickAddButton;

    private FarmFacilityHandler _selectingFacility;

    // Video Progress//
    private class Video
    {
        public Transform group;
        public Button btnVideo;
        public Text txtAmount, txtCoins;
        public Image imgAmount, imgCoins;
    }

    /// <summary>
    /// Video achievement chosen in InitVideoBtn; the ad callback and ReflashVideoBtn read its
    /// IsDone, DoneTime and Reward.
    /// </summary>
    private BaseAchievement videoData;

    private Video _video = new Video();

    private RectTransform rectBuffList;

    /// <summary>
    /// Resolves children by hierarchy path before base.Awake runs, so the prefab must contain these
    /// paths, including slot objects named Queue0 to Queue3.
    /// </summary>
    public override void Awake()
    {
        queueCell = new DonkuQueueCell[MAX_CELL];
        txtTitle = GetComp<Text>("Bg/Container/txtTitle");
        txtDesc = GetComp<Text>("Bg/Container/txtDesc");
        contentTrans = GetComp<RectTransform>("Bg");
        container = GetComp<CanvasGroup>(basePath);
        btnClose = GetComp<Button>("Bg/Container/BtnClose");
        btnClose.onClick.AddListener(delegate
        {
            McAppController.instance.SEManager.PlaySE("cancel", false);
            dismiss();
        });

        for (int i = 0; i < MAX_CELL; i++)
        {
            queueCell[i] = ShortCut.GetComp<DonkuQueueCell>(transform, "Bg/Container/Queue" + i);
            queueCell[i].SetParentHUD(this);
            queueCell[i].SetIdx(i);
        }

        _video.group = GetComp<Transform>("Bg/Container/Video");
        _video.btnVideo = GetComp<Button>("Bg/Container/Video/ImgBtnVideo");
        _video.imgAmount = GetComp<Image>("Bg/Container/Video/Amount");
        _video.txtAmount = GetComp<Text>("Bg/Container/Video/Amount/Text");
        _video.txtCoins = GetComp<Text>("Bg/Container/Video/Coins/Text");
        _video.imgCoins = GetComp<Image>("Bg/Container/Video/Coins");

        rectBuffList = GetComp<RectTransform>("Bg/Container/buffList");
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Loads the cell prefab, then adds one icon cell under rectBuffList for each of the five
    /// attributes whose min or max is above zero. For example, Creativity 0/3 with Kindness 0/0 and
    /// all others 0/0 yields a single cell.
    /// </summary>
    private void SetBuffList(McBuff buff)
    {
        GameObject bc = Resources.Load<GameObject>("Prefab/QueueHudBuffCell");

        if (buff.Creativity.min > 0 || buff.Creativity.max > 0)
        {
            QueueHudBuffCell cell = GameObject.Instantiate(bc).GetComponent<QueueHudBuffCell>();
            // SetParent keeps the world transform by default, so the local scale and position are
            // reset right after it.
            cell.transform.SetParent(rectBuffList);
            cell.transform.localScale = Vector3.one;
            cell.transform.localPosition = Vector3.zero;
            cell.ChangeIcon("sp003");
        }

        if (buff.Leadership.min > 0 || buff.Leadership.max > 0)
        {
            QueueHudBuffCell cell = GameObject.Instantiate(bc).GetComponent<QueueHudBuffCell>();
            cell.transform.SetParent(rectBuffList);
            cell.transform.localScale = Vector3.one;
            cell.transform.localPosition = Vector3.zero;
            cell.ChangeIcon("sp004");
        }

        if (buff.Sociability.min > 0 || buff.Sociability.max > 0)
        {
            QueueHudBuffCell cell = GameObject.Instantiate(bc).GetComponent<QueueHudBuffCell>();
            cell.transform.SetParent(rectBuffList);
            cell.transform.localScale = Vector3.one;
            cell.transform.localPosition = Vector3.zero;
            cell.ChangeIcon("sp005");
        }

        if (buff.Kindness.min > 0 || buff.Kindness.max > 0)
        {
            QueueHudBuffCell cell = GameObject.Instantiate(bc).GetComponent<QueueHudBuffCell>();
            cell.transform.SetParent(rectBuffList);
            cell.transform.localScale = Vector3.one;
            cell.transform.localPosition = Vector3.zero;
            cell.ChangeIcon("sp006");
        }

        if (buff.Endurance.min > 0 || buff.Endurance.max > 0)
        {
            QueueHudBuffCell cell = GameObject.Instantiate(bc).GetComponent<QueueHudBuffCell>();
            cell.transform.SetParent(rectBuffList);
            cell.transform.localScale = Vector3.one;
            cell.transform.localPosition = Vector3.zero;
            cell.ChangeIcon("sp007");
        }
    }

    public void SetOnClickAddListener(OnClickAddBtn callback)
    {
        clickAddButton = callback;
    }

    /// <summary>
    /// UIDs of the pets placed in slots by the last SetQueue call; it is cleared at the start of
    /// each call and checked by OnPetValueUpdated.
    /// </summary>
    HashSet<int> queuedPets = new HashSet<int>();

    /// <summary>
    /// donkuId holds pet UIDs in slot order. Example with MaxPeople 3, two UIDs and an idle, awake,
    /// healthy current pet: slots 0 and 1 are filled, slot 2 gets SetActive(false), and slot 3's
    /// GameObject is deactivated.
    /// </summary>
    public void SetQueue(List<int> donkuId, FarmFacilityHandler facility)
    {
        _selectingFacility = facility;

        if (_selectingFacility.Facility.ID == 95)       // 비디오 광고 버튼 셋팅
        {
            InitVideoBtn();
        }
        else
        {
            _video.group.gameObject.SetActive(false);
        }

        txtDesc.text = LanguageMgr.getText("common/train_guide/" + _selectingFacility.Facility.ID);
        txtTitle.text = LanguageMgr.getText("common/item/" + _selectingFacility.Facility.ID);
        queuedPets.Clear();

        var buffAtt = _selectingFacility.Facility.BuffAttribute;
        var playerData = PlayerDataManager.Instance.PlayerData;
        var petList = playerData.PetList;
        // dismiss and OnDestroy both remove this handler.
        playerData.OnPetValueUpdated += OnPetValueUpdated;

        for (int i = 0; i < MAX_CELL; i++)
        {
            if (i >= facility.Facility.MaxPeople)
            {
                queueCell[i].gameObject.SetActive(false);
                continue;
            }

            if (i < donkuId.Count)  // 돈쿠가 해당 골을 하고 있을 경우
            {
                // A UID with no matching pet logs an error and leaves that cell inactive through
                // SetActive(pet != null).
                var pet = petList.FirstOrDefault(x => x.UID == donkuId[i]);
                if (pet != null)
                {
                    queueCell[i].SetDonkuIcon(pet.PID);
                    queueCell[i].SetDonkuName(pet.Alias);
                    queueCell[i].SetMcBuff(buffAtt);
                    // EndExerciseTime is read as minutes.
                    queueCell[i].SetTime(TimeSpanAccurate.FromMinute(pet.EndExerciseTime));
                    queuedPets.Add(pet.UID);
                }
                else
                {
                    Debug.LogError("McPet is null");
                }
                queueCell[i].SetActive(pet != null);
            }
            else
            {
                // Only the first slot after the occupied ones checks the current pet; every later
                // free slot goes straight to Hide.
                if (i == donkuId.Count)
                {
                    McPet pet = playerData.CurrentPet;
                    if (pet != null && pet.ExerciseId <= 0 && !pet.IsSleeped && !pet.IsSick)
                    {
                        queueCell[i].SetActive(false);
                        continue;
                    }
                }
                queueCell[i].Hide();
            }
        }

        // The buff list is built from the same facility attribute that was passed to each filled
        // cell.
        SetBuffList(buffAtt);
    }

    /// <summary>
    /// prop is a flag set, so the bit test passes for any combination that includes ExerciseTime.
    /// Updates for pets not in queuedPets are ignored.
    /// </summary>
    private void OnPetValueUpdated(McPet pet, McPetDef.UpdatedProperty prop, Dictionary<string, object> data)
    {
        if ((prop & McPetDef.UpdatedProperty.ExerciseTime) != McPetDef.UpdatedProperty.ExerciseTime)
        {
            return;
        }

        if (!queuedPets.Contains(pet.UID))
        {
            return;
        }

        dismiss();
    }

    /// <summary>
    /// Calls the registered callback, if any, then closes the popup either way.
    /// </summary>
    public void OnClickAddButton(int idx)
    {
        if (clickAddButton != null)
            clickAddButton(this, _selectingFacility);

        dismiss();
    }

    /// <summary>
    /// 비디오 광고 최초 화면 보여주기
    /// </summary>
    private void InitVideoBtn()
    {
        _video.group.gameObject.SetActive(true);      // 비디오 광고 버튼 셋팅
        _video.imgCoins.sprite = CCSpriteController.Instance.getSpriteByName("sp002");

        List<BaseAchievement> lstVideo = AchievementController.Instance.FilterAchievement(AchievementController.AchievementCatagory.kAchCatagoryVIDEO);
        // First throws when no video achievement has an itemID equal to MOVIE_ID, so one such
        // achievement must exist.
        videoData = lstVideo.Where(d => d.Data.AdditionalDatas["itemID"] == AchievementController.MOVIE_ID.ToString()).First();

        // Clearing first keeps repeated SetQueue calls from stacking click listeners on the same
        // button.
        _video.btnVideo.onClick.RemoveAllListeners();
        _video.btnVideo.onClick.AddListener(delegate
        {
            // When no ad is ready, an alert is shown instead; once the achievement is done, a
            // click does nothing.
            if (UnityAdsMgr.instance.isReady())
            {
                if (!videoData.IsDone)
                {
                    UnityAdsMgr.instance.ShowRewardedAd(delegate (bool v)
                    {
                        // IsDone is checked again because it can change while the ad plays; v
                        // false means no reward is given.
                        if (!videoData.IsDone && v)
                        {
                            Debug.Log("Movie end");
                            // 코인 지급 및 HUD 코인 표시 갱신해주기
                            PlayerDataManager.Instance.PlayerData.Money += (int)Mathf.Abs(videoData.Reward);

                            // Records one view against MOVIE_ID so that DoneTime has moved on
                            // before the button refreshes.
                            videoData.CheckAchievement((int)AchievementController.AchievementCatagory.kAchCatagoryVIDEO, 0, new object[2] { AchievementController.MOVIE_ID, 1 });

                            // 버튼 비활성화 하고 코인수 처리해주기
                            ReflashVideoBtn();
                        }
                    });
                }
            }
            else
            {
                HUDController.createHUD(string.Empty, LanguageMgr.getText("common/alert/129"), HUD.HUDType.kConfirm);
            }
        });

        ReflashVideoBtn();
    }

    /// <summary>
    /// 버튼 표시 초기화
    /// </summary>
    private void ReflashVideoBtn()
    {
        // Remaining views equal TotalDoneTime minus DoneTime, e.g. 5 − 2 = 3; the cast requires
        // the chosen achievement to be a VideoAchievement.
        int count = ((VideoAchievement)videoData).TotalDoneTime - (int)videoData.DoneTime;
        _video.txtAmount.text = count.ToString();

        if (videoData.IsDone)
        {
            _video.btnVideo.interactable = false;
            _video.imgAmount.color = Color.gray;
            _video.txtAmount.color = Color.gray;
        }
        else
        {
            // The coin label is written only while views remain; after that it keeps its last
            // text.
            _video.txtCoins.text = string.Format("X {0}", videoData.Reward);
        }
    }

    private void Update()
    {

    }

    private void OnDestroy()
    {
        // Also removes the handler here for the case where the object is destroyed without
        // dismiss.
        PlayerDataManager.Instance.PlayerData.OnPetValueUpdated -= OnPetValueUpdated;
    }

    /// <summary>
    /// Starts flattened and transparent, waits 0.2 s, stretches Y to full over 0.3 s with an
    /// overshoot, then fades in over 0.3 s before showCallBack, about 0.8 s in total.
    /// </summary>
    public override void show()
    {
        base.gameObject.SetActive(true);
        this.contentTrans.localScale = new Vector3(1f, 0f, 1f);
        this.container.alpha = 0f;

        this.contentTrans.DOScaleY(1f, 0.3f).SetDelay(0.2f).SetEase(Ease.OutBack)
            .OnComplete(delegate
            {
                this.container.DOFade(1f, 0.3f).SetEase(Ease.Linear)
                     .OnComplete(delegate
                     {
                         this.showCallBack();
                     });
            });
    }

    /// <summary>
    /// Reverses show: fades out, waits 0.2 s, collapses Y, then calls hideCallBack.
    /// </summary>
    public override void dismiss()
    {
        this.container.DOFade(0f, 0.3f).SetEase(Ease.Linear)
            .OnComplete(delegate
            {
                this.contentTrans.DOScaleY(0f, 0.3f).SetDelay(0.2f).SetEase(Ease.InBack)
                     .OnComplete(delegate
                     {
                         this.hideCallBack();
                     });
            });

        // This runs at once rather than after the tween, so pet updates during the closing
        // animation cannot trigger a second dismiss.
        PlayerDataManager.Instance.PlayerData.OnPetValueUpdated -= OnPetValueUpdated;
    }
}
