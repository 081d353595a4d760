/*
 * Lazily created singleton holding the mini-game song list and the selected song index. On first
 * access, the constructor loads one Song per music game data entry from the text asset at
 * Resources "Song/" plus that entry's ScrName. The index -1 means no song is selected.
 */
using UnityEngine;
using System.Collections.Generic;



public class MiniGameDataMgr
{
    private static MiniGameDataMgr mMiniGameDataMgr = null;
    private List<Song> songlist = new List<Song>();
    private int selectSongIdx = -1;

    public MiniGameDataMgr()
    {
        // Static music data is looked up from 1, hence i + 1 for a zero-based loop.
        for (int i = 0; i < StaticDataManager.Instance.GetMusicGameDataCount(); i++)
        {
            // If the asset is missing, the as-cast yields null and the ToString call on the next
            // line throws.
            TextAsset txtAsset = Resources.Load("Song/" + StaticDataManager.Instance.GetMusicGameData(i + 1).ScrName) as TextAsset;
            string str = txtAsset.ToString();
            Song song = new Song(str);
            songlist.Add(song);
        }
    }

    public static MiniGameDataMgr Instance
    {
        get
        {
            // Creation, and therefore loading every song, happens on the first access to Instance.
            if (MiniGameDataMgr.mMiniGameDataMgr == null)
            {
                MiniGameDataMgr.mMiniGameDataMgr = new MiniGameDataMgr();
            }

            return MiniGameDataMgr.mMiniGameDataMgr;
        }
    }

    /// <summary>
    /// Only resets the selection; loaded and added songs stay in the list.
    /// </summary>
    public void Clear() {
        selectSongIdx = -1;
    }

    public void addSong(Song song)
    {
        songlist.Add(song);
    }

    public List<Song> getSongs
    {
        get { return songlist; }
    }

    public Song GetSelectedSong()
    {
        if (SelectedSongIdx != -1)
        {
            return songlist[SelectedSongIdx];
        }

        return null;
    }

    public Song getSongByIndex(int idx)
    {
        // Indices at or beyond Count return null instead of throwing.
        if (idx < songlist.Count)
        {
            return songlist[idx];
        }

        return null;
    }

    /**
	 * The selected song idx
	 */
    public int SelectedSongIdx
    {
        get { return selectSongIdx; }
        set { selectSongIdx = value; }
    }
}
