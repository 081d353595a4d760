/*
 * Parses a song from JSON into melodies, each a base beat plus a queue of Beat entries built from
 * a score string. Main melodies feed the notes the player hits. Bgm melodies take the base beat of
 * the main melody at the same index, or 0.5 when there is none. Bpm comes from static data for the
 * song id, not from the JSON. Clone re-parses the stored JSON, so a clone starts with full queues.
 * PianoTrack turns melodies into per-melody tables keyed by each beat's start offset and tracks
 * the current melody.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SimpleJSON;


public class Melody:ICloneable
{
    public Melody(float bb,Queue<Beat> beats)
    {
        _basebeat = bb;
        _beats = beats;
    }
    private float _basebeat = 0.5f;
    private Queue<Beat> _beats = new Queue<Beat>();
    public float Basebeat {
        get {
            return _basebeat;
        }
        set {
            _basebeat = value;
        }
    }
    public Queue<Beat> Beats {
        get {
            return _beats;
        }
        set {
            _beats = value;
        }
    }
    /// <summary>
    /// The clone gets its own queue, so dequeuing it leaves the original full, but both queues hold
    /// the same Beat objects.
    /// </summary>
    public object Clone(){
        Melody clone = new Melody(_basebeat,new Queue<Beat>(_beats));
        return clone;
    }
}

public class PianoTrack
{
    public PianoTrack(List<Melody> bs,int[] bpm)
    {
        _melody = bs;

        // currentIdx must be 0 before setBpm, which reads it to take the first melody's beat time.
        currentIdx = 0;
        setBpm(bpm);
        InitBeatList();
    }
    private float _baseBeat = 0.5f;
    private int[] _bpm;
    private List<Melody> _melody = new List<Melody>();

    public int[] Bpm {
        get {
            return _bpm;
        }
    }
    private float beatTime;
    public float BeatTime {
        get {
            return beatTime;
        }
    }
    public float BaseBeat {
        get {
            return _baseBeat;
        }
    }
    private void setBpm(int[] bpm){
        _bpm = bpm;
        RefreshBeatTime();
    }
    int currentIdx;
    private List<Dictionary<float, Beat>> _currentBeatList = new List<Dictionary<float, Beat>>();
    /// <summary>
    /// Throws once NextMelody moves currentIdx past the last melody.
    /// </summary>
    public Dictionary<float, Beat> CurrentBeatList {
        get {
            return _currentBeatList[currentIdx];
        }
    }
    /// <summary>
    /// Keys are cumulative durations: durations 1, 0.5 and 2 give keys 0, 1 and 1.5. A zero
    /// duration repeats the next key, and Add throws on it.
    /// </summary>
    private void InitBeatList()
    {
        for (int i = 0; i < _melody.Count; i++)
        {
            // ToList copies without dequeuing, so the melody's queue stays full.
            List<Beat> queue = _melody[i].Beats.ToList();

            Dictionary<float, Beat> dirbeats = new Dictionary<float, Beat>();
            float time = 0;
            for (int j = 0; j < queue.Count; j++)
            {
                dirbeats.Add(time, queue[j]);
                time += queue[j].Duration;
            }
            _currentBeatList.Add(dirbeats);
        }
    }
    public void NextMelody()
    {
        currentIdx++;
        RefreshBeatTime();
    }
    private void RefreshBeatTime(){
        if (currentIdx < _melody.Count) {
            _baseBeat = _melody [currentIdx].Basebeat;
            // Example: bpm 120 gives 32 / 120 ≈ 0.267.
            beatTime = 32f / _bpm [currentIdx];
        }
     
    }
}
public class Song:ICloneable
{
    private string name;
    private int id;
    private  int[] bpm;
    private string notes;
    private List<Melody> mainMelody = new List<Melody>();
    private List<Melody> bgmMelody = new List<Melody>();
    string jsonStr;
    
    public Song()
    {
    }
    public Song(string jsonstr)
    {
		// The raw JSON is kept so Clone can rebuild the song from it.
		notes = jsonstr;
        var json = JSONNode.Parse(jsonstr);
        id = json["id"].AsInt;
        name = json["name"];
        bpm = StaticDataManager.Instance.GetMusicGameData(json["id"].AsInt).Bpm;
        var mainMusicNotes = json["musics"].AsArray;
        for (int i = 0; i < mainMusicNotes.Count; i++)
        {
            // Main entries are objects with scores and baseBeats, while bgm entries are plain
            // strings.
            var strMelody = (string)mainMusicNotes[i]["scores"];        
            var basebeat = mainMusicNotes[i]["baseBeats"].AsFloat;
			Melody melody = new Melody(basebeat,toPitches(strMelody));

            mainMelody.Add(melody);
        }
        var bgmMusicNotes = json["bgm"].AsArray;
        for (int i = 0; i < bgmMusicNotes.Count; i++)
        {
            var strMelody = (string)bgmMusicNotes[i];
            float basebeat = 0.5f;
            if (i < mainMusicNotes.Count)
            {
                basebeat = mainMusicNotes[i]["baseBeats"].AsFloat;   
            }
            Melody melody = new Melody(basebeat,toPitches(strMelody));
            bgmMelody.Add(melody);
        }
    }
    /// <summary>
    /// Splits on ';' into groups and skips empty groups. Each group is split on ',' into one Beat
    /// per piece, including empty pieces. Example: "a,b;;c" yields three beats in that order.
    /// </summary>
    public Queue<Beat> toPitches(string jsonstr){
        Queue<Beat> bs = new Queue<Beat>();
        string[] scorelist = jsonstr.Split(';');
        for(int i = 0;i<scorelist.Length;i++){
            if (string.IsNullOrEmpty(scorelist[i]))
                continue;
            string scoretemp = scorelist[i];
            var arr = scoretemp.Split(',');
            for(int j = 0;j<arr.Length;j++){
                bs.Enqueue(new Beat(arr[j]));
            }

        }
        return bs;
    }
    public int Id
    {
        get
        {
            return id;
        }
    }
    public string Name
    {
        get
        {
            return name;
        }
        set
        {
            name = value;
        }
    }
    public string Notes
    {
        get
        {
            return notes;
        }
        set
        {
            notes = value;
        }
    }
    public  int[] Bpm
    {
        get
        {
            return bpm;
        }
        set
        {
            bpm = value;
        }
    }
    public List<Melody> MainMelody
    {
        get
        {
            return mainMelody;
        }
        set
        {
            mainMelody = value;
        }
    }
    public List<Melody> BGM
    {
        get
        {
            return bgmMelody;
        }
        set
        {
            bgmMelody = value;
        }
    }


    /// <summary>
    /// Only notes is reused, so a Name or Bpm changed through the setters is not carried over; Bpm
    /// is fetched again from static data.
    /// </summary>
    public object Clone()
    {
        Song clone = new Song(notes);
        return clone;
    }
}
