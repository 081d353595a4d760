using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine;

// Client of the game's API server: sign-in, uploads of the player's data and profile, mini-game
// scores and rankings, and the fragment points near the player. Each request posts JSON to HOST;
// a request that fails (no network, no server) gets no answer and the game stays offline.
public class APIManager : MonoBehaviour
{
    const string HOST = "https://api.example/donku/v1/";

    static APIManager instance;

    public static APIManager getInstance()
    {
        if (instance == null)
        {
            var go = new GameObject("APIManager");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<APIManager>();
        }
        return instance;
    }

    // The title screen's start: loads the saved player, signs in, then enters the farm, or the new
    // player's profile when there is no pet yet. Offline the saved player is played.
    public void simpleLogin()
    {
        PlayerDataManager.Instance.load();
        Action enter = () =>
        {
            if (PlayerDataManager.Instance.hasProfile)
                SceneManager.Instance.replaceScene("MainGameScene");
            else
                SceneManager.Instance.getScene().SendMessage("newProfile");
        };
        LoginHandler.RequestLoginIfNeeded(enter, enter);
    }

    // Cleared by the title's reset: the sign-in that follows it starts a new game.
    public bool restorePlayer = true;

    // A player with no pet on this device gets the data the server keeps for the uuid, unless after a reset.
    internal void login(Action<bool> done)
    {
        var manager = PlayerDataManager.Instance;
        if (string.IsNullOrEmpty(manager.playerUid))
            manager.playerUid = PlayerPrefs.GetString("uuid");
        if (string.IsNullOrEmpty(manager.playerUid))
            manager.playerUid = SystemInfo.deviceUniqueIdentifier;
        Post("login", new JsonData(), answer =>
        {
            JsonData data, profile;
            if (answer != null && restorePlayer && !manager.hasProfile && answer.TryGetChild("data", out data) && answer.TryGetChild("profile", out profile))
            {
                manager.loadPlayerData(data);
                manager.loadPlayerProfile(profile);
                manager.save();
            }
            done(answer != null);
        });
    }

    public void requestUploadPlayerData()
    {
        var fields = new JsonData();
        fields["data"] = PlayerDataManager.Instance.PlayerData.ToJSONObject();
        Post("player/upload", fields, null);
    }

    public void requestUploadProfile()
    {
        var fields = new JsonData();
        fields["profile"] = PlayerDataManager.Instance.PlayerProfile.ToJSONObject();
        Post("profile/upload", fields, null);
    }

    public void requestMiniGameUploadScore(int gameId, int score)
    {
        var fields = new JsonData();
        fields["game"] = gameId;
        fields["score"] = score;
        fields["name"] = PlayerDataManager.Instance.PlayerProfile.Name;
        fields["fb_id"] = FacebookMgr.Instance.IsLoggedInFacebook() ? FacebookMgr.Instance.SNID : string.Empty;
        Post("minigame/score", fields, null);
    }

    // The ranking opens the ranking scene; without an answer the player is told to connect.
    public void requestMiniGameGetRanking(int gameId)
    {
        var fields = new JsonData();
        fields["game"] = gameId;
        Post("minigame/ranking", fields, answer =>
        {
            if (answer != null)
                UIminiRankingMgr.instance.ReceivedRankingData(answer["ranking"]);
            else
                HUDController.Instance.pushHUD(HUDController.createHUD(string.Empty, LanguageMgr.getText("common/alert/129")), true);
        });
    }

    public void requestFragmentNeighbour(float lon, float lat, Action<IEnumerable<FragmentPointData>> callback)
    {
        var fields = new JsonData();
        fields["lon"] = lon;
        fields["lat"] = lat;
        Post("fragment/neighbour", fields, answer =>
        {
            if (answer == null)
                return;
            var points = new List<FragmentPointData>();
            foreach (JsonData p in answer["points"])
            {
                points.Add(new FragmentPointData
                {
                    coordinate = new GeoPoint(p.GetChild("lon").AsDouble(), p.GetChild("lat").AsDouble()),
                    distance = p.GetChild("distance").AsSingle(),
                    radius = p.GetChild("radius").AsSingle(),
                    fragment = p.GetChild("fragment").AsInt32(),
                    fragmentId = p.GetChild("fragment_id").AsString()
                });
            }
            callback(points);
        });
    }

    // Every request carries the player's uuid; done gets the answer, or null when the request failed.
    void Post(string path, JsonData fields, Action<JsonData> done)
    {
        fields["uuid"] = PlayerDataManager.Instance.playerUid;
        StartCoroutine(Send(path, fields.ToJson(), done));
    }

    IEnumerator Send(string path, string body, Action<JsonData> done)
    {
        var headers = new Dictionary<string, string> { { "Content-Type", "application/json" } };
        var www = new WWW(HOST + path, Encoding.UTF8.GetBytes(body), headers);
        yield return www;
        JsonData answer = null;
        if (string.IsNullOrEmpty(www.error))
            answer = JsonMapper.ToObject(www.text);
        else
            Debug.LogWarningFormat("API {0} failed: {1}", path, www.error);
        if (done != null)
            done(answer);
    }
}
