using UnityEngine;
using System.Collections.Generic;
using System;
using Donku.Quest.Controller;
using Donku.Quest.Model;

/// <summary>
/// Lazily created singleton that keeps a pool of unread tip ids from the static tip groups. The
/// last shown tip id and time are stored in ExtraPlayerData.
/// </summary>
public class TipsMgr
{
    #region Singleton
    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <value>The instance.</value>
    public static TipsMgr instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new TipsMgr();
            }
            return _instance;
        }
    }
    private static TipsMgr _instance;

    /// <summary>
    /// Initializes a new instance of the <see cref="TipsMgr"/> class.
    /// </summary>
    private TipsMgr()
    {
        // Tips start counting only after the tutorial quest is passed. RegisterScheduler does
        // nothing until StartFirstTip has set LastTipTime.
        if (CheckTipActiveByMission())
            StartFirstTip();

        RegisterScheduler();

        ReloadPool();
        // -1 means no tip is picked. A saved id is kept, so the same tip stays offered until it is
        // read.
        if (LastTipId == -1)    DoRandomTipId();
    }

    /// <summary>
    /// Finalizes an instance of the <see cref="TipsMgr"/> class.
    /// </summary>
    ~TipsMgr()
    {
        UnregisterScheduler();
    }
    #endregion

    /// <summary>
    /// 小常識資料池
    /// </summary>
    private List<int> tipsPool = new List<int>();

    /// <summary>
    /// 獲得小常識間距秒數
    /// </summary>
    /// <value>The cooldown.</value>
    public float Cooldown
    {
        get
        {
            // Seconds between tips, read from GDSetting on every access.
            return GDSetting.datas["TIPS_COOLDOWN_TIME"];
        }
    }

    /// <summary>
    /// 獲得最後小常識ID
    /// </summary>
    /// <value>The last tip identifier.</value>
    public int LastTipId
    {
        get
        {
            return PlayerDataManager.Instance.ExtraPlayerData.LastTipId;
        }
        set
        {
            PlayerDataManager.Instance.ExtraPlayerData.LastTipId = value;
        }
    }

    /// <summary>
    /// 獲得最後小常識時間
    /// </summary>
    /// <value>The last tip time.</value>
    private long LastTipTime
    {
        get
        {
            return PlayerDataManager.Instance.ExtraPlayerData.LastTipTime;
        }
        set
        {
            PlayerDataManager.Instance.ExtraPlayerData.LastTipTime = value;
        }
    }

    #region Scheduler
    /// <summary>
    /// Registers the scheduler.
    /// 註冊小常識增加排隊
    /// </summary>
    public void RegisterScheduler()
    {
        // handlerId 0 means no handler is registered, which stops double registration. A
        // LastTipTime of 0 means the countdown never started, so there is nothing to resume.
        if (handlerId == 0 && LastTipTime > 0L)
        {
            // LastTipTime holds UtcNow ticks, so it is rebuilt as a UTC DateTime and the interval
            // resumes from that stored moment.
            handlerId = McScheduler.Instance.ResumeInterval(
                new DateTime(LastTipTime, DateTimeKind.Utc),
                TimeSpanAccurate.FromSecond(Cooldown),
                OnUpdateTip,
                McScheduler.ScheduleFlags.DoNotQueue);
        }
    }

    /// <summary>
    /// Unregisters the scheduler.
    /// 取消註冊小常識增加排隊
    /// </summary>
    public void UnregisterScheduler()
    {
        McScheduler scheduler = McScheduler.Instance;
        // Clearing handlerId lets RegisterScheduler register again later.
        if (scheduler && handlerId != 0)
        {
            scheduler.RemoveHandler(handlerId);
            handlerId = 0;
        }
    }

    /// <summary>
    /// Called when [update tip].
    /// 小常識時間計數
    /// </summary>
    private void OnUpdateTip()
    {
        // HomeLayer may not exist outside the home screen. The tick only refreshes its tips
        // button.
        if (HomeLayer.instance != null)
            HomeLayer.instance.UpdateTipsButton();
    }
	
    /// <summary>
    /// The create handler identifier.
    /// 小常識計數器
    /// </summary>
    private int handlerId;
    #endregion Scheduler

    /// <summary>
    /// Changes the tip id.
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void ChangeTipId(int id)
    {
        // Changes only the id; the cooldown time and pool are left as they are.
        LastTipId = id;
    }


    /// <summary>
    /// 閱讀小常識後更新
    /// </summary>
    public void ReadTip()
    {
        // set done
        PlayerDataManager.Instance.ExtraPlayerData.SetTipsDone(LastTipId);

        // set time
        LastTipTime = DateTime.UtcNow.Ticks;

        //remove this tip from pool
        if (tipsPool.Contains(LastTipId))
            tipsPool.Remove(LastTipId);

        //if empty, reload
        if (tipsPool.Count == 0)
            ReloadPool();

        //rand tip
        DoRandomTipId();
    }


    #region active tip

    /// <summary>
    /// These values are cast to int as the group ids passed to GetTipsStaticData (theFirst = 0 …
    /// tipsSwitch = 5). Reordering them changes which data is loaded.
    /// </summary>
    enum Grouptype
    {
        theFirst,
        coins,
        notCoins,
        night,
        snow,
        tipsSwitch,
    }
    /// <summary>
    /// 確認遊戲進度是否啟用小常識
    /// </summary>
    /// <returns><c>true</c>, if tip active by mission was checked, <c>false</c> otherwise.</returns>
    public bool CheckTipActiveByMission()
    {
        // Tips stay off while the current pet's quest id is below TUTORIAL_END_ID. No current
        // quest counts as past the tutorial.
        Donku.Quest.Model.DonkuQuest currentQuest = (Donku.Quest.Model.DonkuQuest)QuestManager.Instance.getCurrentQuest(PlayerDataManager.Instance.PlayerData.CurrentPet.UID);
        if (currentQuest != null
            && currentQuest.Id < GDSetting.datas["TUTORIAL_END_ID"])
        {
            return false;
        }
        return true;
    }


    /// <summary>
    /// 重建Tips資料池
    /// </summary>
    private void ReloadPool()
    {
        // Priority order: theFirst, then tipsSwitch, then coins, each used only if it still has
        // unread tips. After that come notCoins, plus night tips at night and snow tips in winter.
        tipsPool.Clear();

        List<TipsStaticData> themes = StaticDataManager.Instance.GetTipsStaticData((int)Grouptype.theFirst);
        AddToPool(themes);
        if (tipsPool.Count > 0)    return;

        List<TipsStaticData> tipsSwitch = StaticDataManager.Instance.GetTipsStaticData((int)Grouptype.tipsSwitch);
        AddToPool(tipsSwitch);
        if (tipsPool.Count > 0)    return;

        List<TipsStaticData> coins = StaticDataManager.Instance.GetTipsStaticData((int)Grouptype.coins);
        AddToPool(coins);
        if (tipsPool.Count > 0)    return;

        List<TipsStaticData> list = StaticDataManager.Instance.GetTipsStaticData((int)Grouptype.notCoins);
        if (DayNightCycle.IsNight())
            list.AddRange(StaticDataManager.Instance.GetTipsStaticData((int)Grouptype.night));
        if (SeasonController.Instance.season == Seasons.Winter)
            list.AddRange(StaticDataManager.Instance.GetTipsStaticData((int)Grouptype.snow));
        AddToPool(list);

        // Every tip is read: the check list is cleared and the coins group becomes eligible again.
        if (tipsPool.Count == 0)
        {
            PlayerDataManager.Instance.ExtraPlayerData.CleanTipCheckList();
            AddToPool(coins);
        }
    }

    /// <summary>
    /// 加入Tips資料
    /// </summary>
    /// <param name="data">Data.</param>
    private void AddToPool(List<TipsStaticData> data)
    {
        // Null groups are skipped. Ids already read or already pooled are not added, so the pool
        // holds no duplicates.
        if (data == null)   return;
        List<int> checkList = PlayerDataManager.Instance.ExtraPlayerData.GetTipsCheckList();
        for (int i = 0; i < data.Count; i++)
        {
            if (checkList.Contains(data[i].Id) == false && tipsPool.Contains(data[i].Id) == false )
                tipsPool.Add(data[i].Id);
        }
    }

    /// <summary>
    /// 亂數取Tips ID
    /// </summary>
    private void DoRandomTipId()
    {
        // The int Random.Range excludes its max, so the index runs 0..Count-1. An empty pool
        // yields -1.
        if (tipsPool.Count > 0)
            LastTipId = tipsPool[UnityEngine.Random.Range(0, tipsPool.Count)];
        else
            LastTipId = -1;
    }


    /// <summary>
    /// 確認小常識任務啟用
    /// </summary>
    /// <returns><c>true</c>, if tip active was checked, <c>false</c> otherwise.</returns>
    public bool CheckTipActive()
    {
        bool flag = false;
        // The non-short-circuit & evaluates all three checks; all must hold.
        flag = CheckTipActiveByMission() & CheckTipsCooldown() & LastTipId != -1;
        return flag;
    }

    /// <summary>
    /// 確認Tips時間是否到達
    /// </summary>
    /// <returns><c>true</c>, if tips cooldown was checked, <c>false</c> otherwise.</returns>
    public bool CheckTipsCooldown()
    {
        //if last time is zero, it's never start count down
        float totalSecond = Cooldown;
        // With LastTipTime 0, totalSecond equals Cooldown, so the check passes at once. Example:
        // Cooldown 300 and the last read 120 s ago gives 120 < 300, not ready. Before a stamp set
        // in the future, elapsed is negative.
        if (LastTipTime > 0)
            totalSecond = TimeSpanAccurate.ToAccurateSecondF(DateTime.UtcNow - new DateTime(LastTipTime));
        return totalSecond >= Cooldown;
    }


    /// <summary>
    /// 開始小常識計時器
    /// </summary>
    public void StartFirstTip()
    {
        // Runs only once, while no time is stored. The stamp is placed Cooldown seconds after now.
        if (LastTipTime <= 0L)
        {
            LastTipTime = DateTime.UtcNow.AddSeconds(Cooldown).Ticks;
            RegisterScheduler();
        }                
    }
    #endregion active tip

}
