/*
 * Holds the ranking state shared by the ranking views as a lazily created singleton: the rank
 * type, the list of entries and the player's own entry. ReceivedRankingData fills the list and the
 * player entry from JSON and opens the scene. The scene reads them through GetRankingData and
 * GetPlayerRankingData and calls Clear when it is destroyed.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class UIminiRankingMgr
{
    public const string TENNIS_ASSET_PATH = "UI/UI06_tennis/";
    public const string MUSIC_ASSET_PATH = "UI/UI07_music/";

    private static UIminiRankingMgr _instance;
    private List<MiniRankingData> rankingData = new List<MiniRankingData>();
    private MiniRankingData playerData;

    /// <summary>
    /// Chooses the views' skins and which local best score is used; it stays TENNIS unless set
    /// before ReceivedRankingData runs.
    /// </summary>
    public RankType rankType = RankType.TENNIS;

    public static UIminiRankingMgr instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new UIminiRankingMgr();
            }
            return _instance;
        }
    }

    public void Clear()
    {
        rankingData.Clear();
    }

    /// <summary>
    /// Replaces the list and picks the entry whose uuid is the player's, the one the uploads carry;
    /// if that uuid repeats, the last match wins. It then opens RankingScene, so everything must be
    /// ready before the final line.
    /// </summary>
    public void ReceivedRankingData(JsonData data)
    {
        rankingData.Clear();
        playerData = null;
        foreach(JsonData obj in data)
        {
            // Reads name, rank, record, fb_id and uuid from each element, with an empty string or
            // 0 given as defaults.
            MiniRankingData d = new MiniRankingData(obj.GetChild("name").AsString(string.Empty), obj.GetChild("rank").AsInt32(0),
                obj.GetChild("record").AsInt32(0), obj.GetChild("fb_id").AsString(string.Empty), obj.GetChild("uuid").AsString(string.Empty));
            rankingData.Add(d);
            if (PlayerDataManager.Instance.playerUid.Equals(d.uuid))
            {
                playerData = d;
            }
           
        }
        
        // With no match, the player row is built from local profile data with rank 0 and is not
        // added to the list.
        if (playerData == null)
        {
            playerData = new MiniRankingData(PlayerDataManager.Instance.PlayerProfile.Name, 0,
                rankType == RankType.TENNIS ? PlayerDataManager.Instance.PlayerData.TennisBestScore : PlayerDataManager.Instance.PlayerData.GetMusicTotalScore(), 
                FacebookMgr.Instance.IsLoggedInFacebook() ? FacebookMgr.Instance.SNID : string.Empty,
                PlayerDataManager.Instance.playerUid);
        }
        else
        {
            // A match keeps its server rank and name, but its fb id and score become local values.
            // playerData is the same object as the list entry, so that grid row changes too.
            playerData.fbid = FacebookMgr.Instance.IsLoggedInFacebook() ? FacebookMgr.Instance.SNID : string.Empty;
            playerData.score = rankType == RankType.TENNIS ? PlayerDataManager.Instance.PlayerData.TennisBestScore : PlayerDataManager.Instance.PlayerData.GetMusicTotalScore();
        }
        SceneManager.Instance.replaceScene("RankingScene");
        
    }

    /// <summary>
    /// Stores the given list itself, not a copy; a null list is replaced by AddRankingData on its
    /// next call.
    /// </summary>
    public void SetRankingData(List<MiniRankingData> list)
    {
        rankingData = list;
    }

    public void AddRankingData(MiniRankingData data)
    {
        if (rankingData == null) rankingData = new List<MiniRankingData>();
        rankingData.Add(data);
    }

    public List<MiniRankingData> GetRankingData()
    {
        return rankingData;
    }

    public MiniRankingData GetPlayerRankingData()
    {
        return playerData;
    }

    public enum RankType
    {
        MUSIC,
        TENNIS,
        TOTAL,
    }
}
