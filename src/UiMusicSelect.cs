using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The music game's song select (scene MiniGame2Select): a button for each song of the song
/// table, open from the song's unlock level. The chosen song is set on MiniGameDataMgr and the
/// music game (scene MiniGame2) opened. The ranking button opens the music ranking (game 1).
/// </summary>
public class UiMusicSelect : FENSALIXScene
{
    [SerializeField]
    Button songItem;
    [SerializeField]
    RectTransform songList;
    UICustomButtonBase btnBack;
    UICustomButtonBase btnRanking;

    public override void onSceneLoaded(Dictionary<string, object> data)
    {
    }

    public override void Start()
    {
        btnBack = ShortCut.GetComp<UICustomButtonBase>(transform, "backBtn");
        btnBack.SetOnClickCallback(() => { SceneManager.Instance.backScene(); });
        btnRanking = ShortCut.GetComp<UICustomButtonBase>(transform, "btnRanking");
        ShortCut.GetComp<Text>(btnRanking.transform, "Text").text = LanguageMgr.getText("common/mini_game/ranking");
        btnRanking.SetOnClickCallback(() =>
        {
            // As the tennis start page does, with id 1, the id MusicGameLogicMgr uploads with.
            UIminiRankingMgr.instance.rankType = UIminiRankingMgr.RankType.MUSIC;
            APIManager.getInstance().requestMiniGameGetRanking(1);
        });
        int level = PlayerDataManager.Instance.PlayerData.CurrentPet.Level;
        List<Song> songs = MiniGameDataMgr.Instance.getSongs;
        for (int i = 0; i < songs.Count; i++)
        {
            // The button's index is the song's index in the list, as SelectedSongIdx counts.
            int idx = i;
            Button item = Instantiate(songItem, songList, false);
            item.name = "song" + songs[i].Id;
            ShortCut.GetComp<Text>(item.transform, "Text").text = songs[i].Name;
            item.onClick.AddListener(() => OnSelectSong(idx));
            item.interactable = level >= StaticDataManager.Instance.GetMusicGameData(songs[i].Id).Unlock;
        }
        songItem.gameObject.SetActive(false);
    }

    void OnSelectSong(int idx)
    {
        McAppController.instance.SEManager.PlaySE("button_click");
        MiniGameDataMgr.Instance.SelectedSongIdx = idx;
        SceneManager.Instance.replaceScene("MiniGame2");
    }
}
