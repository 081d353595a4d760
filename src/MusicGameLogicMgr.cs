/*
 * Keeps the state of one rhythm play session in a singleton that is created on first use: score,
 * hit points, the running flag, difficulty, and a table of audio clips keyed by name. The scene
 * registers itself through setGameScene, and from then on the Score and HP setters push each
 * change to it for display. A session runs setSelectedSong, which resets state and hands the song
 * to the scene, then GameStart. It ends with GameOver, which shows the finish screen and then
 * records rewards, player data and the score upload through DonkuDataUpdate. CalculateBeatTime
 * turns beat durations into seconds, scaled by difficulty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
public class MusicGameLogicMgr
{
    /// <summary>
    /// Subtracted from HP for each miss. Starting from full HP of 1, eight misses bring it to
    /// exactly 0, which the scene's finish check treats as the end of the game.
    /// </summary>
    const float MISSED_DAMAGE = 0.125f;
    private Song selectedSong;
    private PianoScene gameScene;
    /// <summary>
    /// Set per song from static data in setSelectedSong, and divides beat durations in
    /// CalculateBeatTime.
    /// </summary>
    public float difficulty = 1f;
    private bool isGameProcessing = false;
    private float currentGameTime = 0;
    /// <summary>
    /// Keyed by clip name; Dictionary.Add throws if two loaded clips share a name.
    /// </summary>
    private Dictionary<string, AudioClip> audios = new Dictionary<string, AudioClip>();

    private static MusicGameLogicMgr mMusicGameLogicMgr;
    private int errorCount = 0;
    private int comboCount = 0;
    private int score = 0;
    /// <summary>
    /// Setting the score also refreshes the scene's score text and stars when a scene is
    /// registered. Score++ and Score += take this path too.
    /// </summary>
    public int Score{
        get{ 
            return score;
        }set{
            score = value;
            if (gameScene != null)
            {
                gameScene.SetScore(score);
            }
        }
    }
    private float hp = 1f;
    /// <summary>
    /// The setter drives the scene's HP bar fill. MissNote can push the value below 0.
    /// </summary>
    public float HP{
        get{
            return hp;
        }set{
            hp = value;
            if (gameScene != null)
            {
                gameScene.SetHp(hp);
            }
        }
    }
    /// <summary>
    /// The first access builds the instance, and the constructor loads every clip under the sound
    /// folder.
    /// </summary>
    public static MusicGameLogicMgr Instance
    {
        get
        {
            if (mMusicGameLogicMgr == null)
            {
                mMusicGameLogicMgr = new MusicGameLogicMgr();
            }
            return mMusicGameLogicMgr;
        }
    }
    List<PianoKeyView> releasePool = new List<PianoKeyView>();

    Vector2 worldsize = Vector2.zero;

    private MusicGameLogicMgr()
    {
        worldsize = new Vector2(640, 1136);
        LoadAudio();
    }
    public void setGameScene(PianoScene scene)
    {
        gameScene = scene;
    }
    public void MissNote()
    {
        HP -= MISSED_DAMAGE;
    }
    /// <summary>
    /// Goes through the Score and HP properties, so the scene display resets along with the fields.
    /// </summary>
    void Reset()
    {
        isGameProcessing = false;
        Score = 0;
        currentGameTime = 0;
        HP = 1f;
    }
    /// <summary>
    /// setGameScene must have run first, because gameScene.setSong is called without a null check.
    /// Reset runs before the song is stored, and difficulty comes from the static data entry for
    /// the song's Id.
    /// </summary>
    public void setSelectedSong(Song s)
    {
        Debug.Log("Playing song: " + s.Name);
        Reset();
        selectedSong = s;
        gameScene.setSong(s);
        difficulty = StaticDataManager.Instance.GetMusicGameData(selectedSong.Id).Difficulty;
    }
    void Update()
    {
        
        
    }
    /// <summary>
    /// Sets the flag that the scene's FixedUpdate and touch handling check. It also raises
    /// LoginHandler.pauseSync until GameOver clears it.
    /// </summary>
    public void GameStart()
    {
        gameScene.reset();
        isGameProcessing = true;
        LoginHandler.pauseSync = true;
    }
    public bool isProcessing(){
        return isGameProcessing;
    }
    public void GamePause(){
        isGameProcessing = false;
    }
    /// <summary>
    /// Reached from the back button and from the scene's finish check. ShowFinish runs before
    /// DonkuDataUpdate, so the finish screen reads the player's stored record before
    /// AddMusicGameData records this run.
    /// </summary>
    public void GameOver()
    {
        isGameProcessing = false;
		LoginHandler.pauseSync = false;
        gameScene.ShowFinish();
        DonkuDataUpdate();
    }
    public void AddScoreByTab()
    {
        Score++;
    }
    /// <summary>
    /// value is 1 minus holdTime/originHold, and 0.9 or more counts as full. Example: holdTime 0.5,
    /// originHold 2 and noteScore 4 give 0.75 * 4 = 3, which adds 3. holdTime 0.1 gives 0.95, which
    /// rounds up to 1 and adds all 4.
    /// </summary>
    public void AddScoreByHold(float holdTime,float originHold,float noteScore)
    {
        float value = 1f - holdTime / originHold;
        if (value >= 0.9f)
            value = 1f;
        Score += Mathf.CeilToInt(value * noteScore);
    }
    /// <summary>
    /// Dividing baseBeat by 0.5 makes a base beat of 0.5 neutral. Example: duration 1, oneBeatTime
    /// 0.3, baseBeat 0.25 and difficulty 1.5 give 1 * 0.3 * 0.5 / 1.5 = 0.1.
    /// </summary>
    public float CalculateBeatTime(float duration,float oneBeatTime, float baseBeat)
    {
        return duration * oneBeatTime * (baseBeat / 0.5f) / difficulty;
    }
    /// <summary>
    /// Runs once per GameOver. It applies the facility from item data 11 to the current pet when
    /// that ID is at least 1. It stores the score under SelectedSongIdx + 1 rather than
    /// selectedSong.Id and adds coins from GetMoney. It then fires the quest, analytics, score
    /// upload and achievement calls.
    /// </summary>
    void DonkuDataUpdate()
    {
        int currentFacilityRefID = StaticDataManager.Instance.GetItemData(11).ID;

        if(currentFacilityRefID < 1) {
            Debug.LogError("Can't get refId.");
        }else{
            PlayerDataManager.Instance.PlayerData.CurrentPet.UseFacility(
                StaticDataManager.Instance.getFacilityData(currentFacilityRefID));
        }


        PlayerDataManager.Instance.PlayerData.AddMusicGameData(MiniGameDataMgr.Instance.SelectedSongIdx+1, this.Score);
        PlayerDataManager.Instance.PlayerData.Money += GetMoney();
        Donku.Quest.Controller.QuestManager.Instance.checkQuestCondition(
            (int)DonkuQuestCatagory.UsingFacility, 
            PlayerDataManager.Instance.PlayerData.CurrentPet.UID, 
            11);


        AnalyticsManager.LogAC("PLAYER_PLAY_MUSIC_TIME", 1.ToString());
        AnalyticsManager.Log("PLAYER_PLAY_MUSIC_TIME", 0.ToString());

        APIManager.getInstance().requestMiniGameUploadScore(1, PlayerDataManager.Instance.PlayerData.GetMusicTotalScore());

        int acParam = 0;
        AchievementController.Instance.DoAcheivement((int)AchievementController.AchievementCatagory.kAchCatagoryFacility,acParam, 
           11, 1f);
    }

    /// <summary>
    /// The thresholds are checked from index 2 down, and the first one met decides the result.
    /// Example: thresholds 100, 200 and 300 with a score of 250 return 2; a score below 100 returns
    /// 0.
    /// </summary>
    public static int CalculateStar(int id, int score)
    {
        MusicStaticData d = StaticDataManager.Instance.GetMusicGameData(id);
        if (score >= d.StarScore[2])
            return 3;
        if (score >= d.StarScore[1])
            return 2;
        if (score >= d.StarScore[0])
            return 1;
        return 0;
    }

    /// <summary>
    /// Coins are the DONKU_MUSIC_COINS setting times the star count, so zero stars earn nothing. A
    /// setting of 10 with 2 stars gives 20.
    /// </summary>
    public int GetMoney()
    {
        int money=0;
        money = (int)GDSetting.datas["DONKU_MUSIC_COINS"] * CalculateStar(MiniGameDataMgr.Instance.SelectedSongIdx+1,Score) ;
        return money;
    }
    /// <summary>
    /// Called from the constructor. Calling it again would throw on the names already added.
    /// </summary>
    public void LoadAudio()
    {
        AudioClip[] clip = Resources.LoadAll<AudioClip>("Sound/MiniGame2");
        for (int i = 0; i < clip.Length; i++)
        {
            audios.Add(clip[i].name,clip[i]);
        }
    }
    /// <summary>
    /// Unknown names fall back to the clip named "empty". If that clip is not loaded, the indexer
    /// throws KeyNotFoundException.
    /// </summary>
    public AudioClip GetAudioClip(string source){
        if (audios.ContainsKey(source))
        {
            return audios[source];
        }
        return audios["empty"];
    }
}
