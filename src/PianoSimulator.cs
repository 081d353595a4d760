using System.Collections.Generic;
using UnityEngine;

// The music game's accompaniment. Each pressed note plays the background melody's beats that fall
// within its span, each at its time, so the song goes on as far as the player keeps up; a press
// on the next melody moves the accompaniment on with it.
public class PianoSimulator : MonoBehaviour
{
    class Note
    {
        public float wait;
        public string name;
    }

    AudioSource source;
    PianoTrack track;
    readonly List<Note> pending = new List<Note>();

    void Awake()
    {
        source = gameObject.AddComponent<AudioSource>();
    }

    public void setSong(Song song)
    {
        track = new PianoTrack(song.BGM, song.Bpm);
        pending.Clear();
    }

    public void NextMelody()
    {
        track.NextMelody();
    }

    // beatIdx is where the pressed note starts in its melody, playBeatTime how many beats it lasts.
    public void PlayBeat(float beatIdx, float playBeatTime)
    {
        foreach (var beat in track.CurrentBeatList)
        {
            if (beat.Key < beatIdx || beat.Key >= beatIdx + playBeatTime)
                continue;
            float start = MusicGameLogicMgr.Instance.CalculateBeatTime(beat.Key - beatIdx, track.BeatTime, track.BaseBeat);
            List<string> notes = beat.Value.AudioNote[0];
            // Like a pressed note: quick notes follow each other at 0.07 s, spread notes share the
            // beat's length, the others sound at once.
            float gap = 0f;
            if (beat.Value.BeatMode == NoteDef.BeatPlayMode.asap)
                gap = 0.07f;
            else if (beat.Value.BeatMode == NoteDef.BeatPlayMode.average)
                gap = MusicGameLogicMgr.Instance.CalculateBeatTime(beat.Value.Duration, track.BeatTime, track.BaseBeat) / notes.Count;
            for (int i = 0; i < notes.Count; i++)
                pending.Add(new Note { wait = start + gap * i, name = notes[i] });
        }
    }

    public void update(float dt)
    {
        for (int i = pending.Count - 1; i >= 0; i--)
        {
            pending[i].wait -= dt;
            if (pending[i].wait > 0f)
                continue;
            foreach (string part in pending[i].name.Split('.'))
                source.PlayOneShot(MusicGameLogicMgr.Instance.GetAudioClip(part));
            pending.RemoveAt(i);
        }
    }
}
