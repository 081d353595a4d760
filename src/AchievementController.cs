/*
 * Tracks achievement progress and caches game icons. Achievement objects are registered by id,
 * SetData writes saved progress back into them, and DoAcheivement offers each gameplay event to
 * every unfinished one, raising OnAcheievementDoneEvent with those that complete. The query
 * methods filter the same table by done, claimed and category. GetGameIconAndCache looks for an
 * icon in a memory cache keyed by URL, then in a file in persistent storage, then downloads it,
 * and hands the texture to the one listener registered for that URL.
 */
using UnityEngine;
using System;
using System.Linq;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using ShowroomSDK;
using System.IO;
public class AchievementController
{
    public enum AchievementCatagory
    {
        none = 0,
        KAchCatagoryFood, //농장에서 수확활한 음식당 br
        KAchCatagoryCropFood, //농작물을 수확한 br		
        kAchCatagoryFacility,//시설당 brs
        kAchCatagorySpecialItem,//식물 탄생		
        kAchCatagoryBuyingFacility, //시설물 구매당		
        kAchCatagoryGYM,//데일리 미션 완수 당
        kAchCatagoryGAME,
        kAchCatagoryINVITE,
        kAchCatagoryRATE,
        kAchCatagoryVIDEO,
        kAchCatagoryOFFER,
        kTotalAchievement,
    }
    public const int MOVIE_ID = 997;
    public const int RATE_ID = 998;
    public const int VIDEO_ID = 999;

    public enum AchievementType
    {
        kAchPlayTimes = 0,
        KAchPlayDuration,
        kAchDailyMission,
        kTotalAchievement,
    }

    public event OnAcheievementDone OnAcheievementDoneEvent;
    public event OnAchievementGet OnAchievementGetEvent;
    public OnAcheievementUnlocked OnAcheievementUnlockedEvent;


    private static AchievementController mAchievementController;
    /// <summary>
    /// Live achievement objects keyed by their data id; every query and every evaluation reads this
    /// table.
    /// </summary>
    private readonly Dictionary<int, BaseAchievement> achievementRecords = new Dictionary<int, BaseAchievement>();
    private static readonly Dictionary<int, AcheivementData> achievementDatas = new Dictionary<int, AcheivementData>();


    /// <summary>
    /// Holds at most one icon listener per URL; see AddDownloadIconListener.
    /// </summary>
    Dictionary<string, OnDownloadedIcon> callbackList = new Dictionary<string, OnDownloadedIcon>();
    Dictionary<string, Texture2D> iconList = new Dictionary<string, Texture2D>();

    /// <summary>
    /// Returns the achievement registered through addDefaultAcheivementData, or null when there is
    /// none; it never adds an entry.
    /// </summary>
    private BaseAchievement GetOrCreateRecord(int id)
    {
        BaseAchievement record = null;
        if (false == achievementRecords.TryGetValue(id, out record))
        {
            // No registered achievement for this id; nothing is stored.
            return null;
        }
        return record;
    }

    public static AchievementController Instance
    {
        get
        {
            // Created on first access and kept in a static field, so all callers share one set of
            // records and icon caches.
            if (mAchievementController == null)
            {
                mAchievementController = new AchievementController();
            }

            return mAchievementController;
        }
    }

    public void addDefaultAcheivementData(BaseAchievement ach)
    {
        // Dictionary.Add throws on a duplicate id, so each achievement must be registered only
        // once.
        achievementRecords.Add(ach.Data.Id, ach);
    }

    public void LoadData(IEnumerable<AcheivementData> rawData)
    {
        foreach (var data in rawData)
        {
            achievementDatas[data.Id] = data;
        }
    }

    /// <summary>
    /// Copies saved progress into a registered achievement; unknown ids are ignored.
    /// </summary>
    public void SetData(int id, float doneTimes, bool isOpen, bool isGet, long tick)
    {
        BaseAchievement record = GetOrCreateRecord(id);
        if (record == null)
        {
            return;
        }

        record.DoneTime = doneTimes;
        record.IsDone = isOpen;
        record.IsGet = isGet;
        record.FinishDate = tick;



        // The seed is set to today's UTC weekday (0 for Sunday through 6 for Saturday), whether or
        // not the record is reset below.
        record.RandomSeed = (int)DateTime.UtcNow.DayOfWeek;
        // Compares calendar dates only. A finish date on an earlier UTC day gives a gap of one or
        // more, and Reset then discards the progress just loaded; a finish date from today keeps
        // it.
        if (TimeSpanAccurate.ToAccurateDay(DateTime.UtcNow.Date - DateTimeHelper.FromUnixTime(record.FinishDate).Date) >= 1)
        {
            record.Reset();
            Debug.Log("Reset record: " + id);
        }
    }

    /// <summary>
    /// Category and type become the first two arguments and the whole objs array the third, so
    /// overrides receive (category, type, object[]) and must unpack it. DailyAchievement reads the
    /// item id from objs[0].
    /// </summary>
    public void DoAcheivement(int category, int type, params object[] objs)
    {
        List<BaseAchievement> doneList = new List<BaseAchievement>();

        foreach (BaseAchievement a in achievementRecords.Values)
        {
            // Finished achievements are skipped, so each can complete only once until it is reset.
            if (a.IsDone == true) // 업적 평가는 업적을 완수하지 않은 경우만 
            { 
            }
            else
            {
                if (a.CheckAchievement(category, type, objs)) // 업적 평가 
                {
                    doneList.Add(a);
                }
            }
        }

        // The event fires even when doneList is empty.
        if (null != OnAcheievementDoneEvent)
        {
            OnAcheievementDoneEvent(doneList);
        }
    }

    public void GotReward(BaseAchievement ach)
    {
        ach.IsGet = true;

        if (null != OnAchievementGetEvent)
        {
            OnAchievementGetEvent(ach);
        }
    }

    public List<BaseAchievement> GetAll()
    {
        List<BaseAchievement> list = achievementRecords.Values.ToList();
        return list;
    }

    /// <summary>
    /// includeGet picks claimed (true) or unclaimed (false) finished achievements, and only
    /// categories in filter pass, so an empty filter returns an empty list. Example: false with
    /// kAchCatagoryGYM returns finished, unclaimed GYM achievements.
    /// </summary>
    public List<BaseAchievement> GetCurrentDoneAchievement(bool includeGet, params AchievementCatagory[] filter)
    {
        List<BaseAchievement> ret = new List<BaseAchievement>();
        List<BaseAchievement> list = achievementRecords.Values.ToList();

        foreach (BaseAchievement ach in list)
        {
            if (ach.IsDone == true && ach.IsGet == includeGet)
            {
                if (filter.Contains((AchievementCatagory)ach.Data.Category))
                {
                    ret.Add(ach);
                }
            }
        }

        return ret;
    }

    public List<BaseAchievement> GetCurrentGotRewardAchievement(params AchievementCatagory[] filter)
    {
        List<BaseAchievement> ret = new List<BaseAchievement>();
        List<BaseAchievement> list = achievementRecords.Values.ToList();

        foreach (BaseAchievement ach in list)
        {
            // Checks only the claimed flag, not IsDone.
            if (filter.Contains((AchievementCatagory)ach.Data.Category) && ach.IsGet == true)
            {
                ret.Add(ach);
            }
            else
            {
                continue;
            }
        }

        return ret;
    }
    public List<BaseAchievement> FilterAchievement(AchievementCatagory cat)
    {
        List<BaseAchievement> list = achievementRecords.Values.ToList();
        List<BaseAchievement> ret = new List<BaseAchievement>();
        foreach (BaseAchievement ach in list)
        {
            if (ach.Data.Category == (int)cat)
            {
                ret.Add(ach);
            }
        }
        return ret;
    }


    /// <summary>
    /// Same as GetCurrentDoneAchievement(false) without a category filter.
    /// </summary>
    public List<BaseAchievement> GetableList()
    {
        List<BaseAchievement> list = new List<BaseAchievement>();
        foreach (BaseAchievement ach in achievementRecords.Values)
        {
            if (ach.IsDone == true && ach.IsGet == false)
            {
                list.Add(ach);
            }
        }
        return list;
    }

    public bool checkDailyMissionComplete()
    {
        // Every GYM-category record must be a DailyAchievement, or the cast below throws. With no
        // GYM records the loop never runs and the result is true.
        List<BaseAchievement> dailyMissionData = Instance.FilterAchievement(AchievementCatagory.kAchCatagoryGYM);

        bool complete = true;
        for (int i = 0; i < dailyMissionData.Count; i++)
        {
            DailyAchievement obj = (DailyAchievement)dailyMissionData[i];
            if (obj.IsDone == false)
            {
                complete = false;
                break;
            }
        }

        return complete;
    }

    /// <summary>
    /// Always returns true. The texture reaches the caller only through the listener registered for
    /// url, possibly within this same call when the icon is already in memory or on disk.
    /// </summary>
    public bool GetGameIconAndCache(string url, string texName)
    {
        if (iconList.ContainsKey(url))
        {
            DoGameIconCallback(url);
        }
        else
        {
            Texture2D tex = LoadGameIcon(texName);
            if (tex != null)
            {
                Debug.Log("Loaded " + texName);
                iconList.Add(url, tex);
                DoGameIconCallback(url);
            }
            else
            {
                Debug.Log("Download " + url);
                DownloadHandler.Instance.Get(new DownloadOperation(url,
                    new OnDownloadTaskCompleteListener((DownloadOperation task) =>
                        {
                            // The raw bytes are written to disk first, so a later run can load
                            // them without downloading.
                            SaveGameIcon(texName, task.Response.Data);
                            Texture2D tex2 = new Texture2D(1, 1);
                            tex2.LoadImage(task.Response.Data);
                            // Guards against a second download for the same URL that finishes
                            // after the first has already filled the cache.
                            if (!iconList.ContainsKey(url))
                            {
                                iconList.Add(url, tex2);
                            }
                            DoGameIconCallback(url);
                        }),
                    new OnDownloadTaskFailListener(OnDownloadTaskFail),
                    new OnDownloadTaskProgressListener(OnDownloadTaskProgress)));
            }
        }
        return true;
    }

    private void DoGameIconCallback(string url)
    {
        if (callbackList.ContainsKey(url))
        {
            // Without a listener the texture is still cached, but no one is notified.
            callbackList[url](url, iconList[url]);
        }
    }

    /// <summary>
    /// Failures are ignored, so the listener is never called for a failed download.
    /// </summary>
    public void OnDownloadTaskFail(DownloadOperation task)
    {
    }

    public void OnDownloadTaskProgress(DownloadOperation task)
    {
    }

    public void AddDownloadIconListener(string url, OnDownloadedIcon callback)
    {
        // The first listener for a URL wins; later ones are ignored until
        // RemoveDownloadIconListener clears it.
        if (false == callbackList.ContainsKey(url))
        {
            callbackList.Add(url, callback);
        }
    }

    public void RemoveDownloadIconListener(string url)
    {
        if (callbackList.ContainsKey(url))
        {
            callbackList.Remove(url);
        }
    }

    void SaveGameIcon(string filename, byte[] b)
    {
        File.WriteAllBytes(Application.persistentDataPath + "/" + filename, b);
    }

    Texture2D LoadGameIcon(string filename)
    {
        string filePath = Application.persistentDataPath + "/" + filename;
        if (File.Exists(filePath))
        {
            byte[] b = File.ReadAllBytes(filePath);
            Texture2D tex = new Texture2D(1, 1);
            tex.LoadImage(b);
            return tex;
        }
        else
        {
            return null;
        }
    }
    public delegate void OnDownloadedIcon(string url, Texture2D tex);
}
