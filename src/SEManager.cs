/*
 * Plays sound effects by clip name. It loads each clip from Resources under "Sound/" on first use
 * and keeps one AudioSource per name on this persistent object. Every play, stop and query goes
 * through getAudioSource, so even StopSE or IsPlayingSE on a new name creates and caches a source.
 * The enabled flag is read from PlayerPrefs in Awake and written back whenever IsEnabled is set.
 * While it is disabled, play and resume calls return early, but stop and pause still act.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public class SEManager : MonoBehaviour {
    public delegate void OnSeStateChanged(bool enable);
    public event OnSeStateChanged onSeStateChanged;

    bool isEnabled = true;

    protected List<AudioClip> preLoadList = new List<AudioClip>();
    // sources created per clip name, reused on every play
    protected Dictionary<string, AudioSource> recyclePool = new Dictionary<string, AudioSource>();

    private void Awake() 
    {
        // Keeps the manager and its pooled sources alive across scene loads.
        DontDestroyOnLoad(this);
        loadSetting();
    }

    #region Playback (public)
    public bool IsEnabled {
        get { return isEnabled; }
        // Disabling stops every pooled sound, and listeners hear the new state; the setting is
        // saved even when the value did not change.
        set { 
            isEnabled = value; 
            if (isEnabled == false) StopAllSE();
            if (onSeStateChanged != null)
                onSeStateChanged(isEnabled);
            saveSetting();
        }
    }

    public void PlaySE(string i, bool IgnorePlaying = false) {
        if (isEnabled == false) return;

        // Without IgnorePlaying, a clip that is already playing is left alone; with it, Play
        // restarts the clip from the beginning.
        if (IgnorePlaying) {
            getAudioSource(i).Play();
        }
        else if (!IsPlayingSE(i)) {
            getAudioSource(i).Play();
        }
    }

    public void PlaySEOneShot(string i, float volumeScale = 1) {
        if (isEnabled == false) return;

        var audioSource = getAudioSource(i);
        // PlayOneShot lets copies of the same clip overlap on one source, each scaled by
        // volumeScale.
        audioSource.PlayOneShot(audioSource.clip, volumeScale);
    }

    public void LoopSE(string i) {
        if (isEnabled == false) return;

        // The loop flag stays set on the cached source, so later PlaySE calls for this name also
        // loop.
        getAudioSource(i).loop = true;
        getAudioSource(i).Play();
    }

    public void StopSE(string i) {
        getAudioSource(i).Stop();
    }

    public void StopAllSE() {
        foreach (AudioSource a in recyclePool.Values) 
            a.Stop();
    }                                    

    public bool IsPlayingSE(string i) {
        return getAudioSource(i).isPlaying;
    }

    public bool IsPaused(string i) {
        // Returns true for any source that is not playing, including one that was stopped or never
        // started.
        return !getAudioSource(i).isPlaying;
    }

    public void PauseSE() {
        foreach (AudioSource a in recyclePool.Values) 
            if (a.isPlaying) a.Pause();
    }

    public void ResumeSE() {
        if (isEnabled == false) return;
        foreach (AudioSource a in recyclePool.Values) 
            a.UnPause();
    }
    #endregion

    #region Settings and pooling
    public void saveSetting() {
        // Stored as 1 or 0 under "soundFx"; the default of 1 in loadSetting means sound starts
        // enabled.
        PlayerPrefs.SetInt("soundFx", Convert.ToInt32(isEnabled));
        PlayerPrefs.Save();
    }

    public void loadSetting() {
        isEnabled = Convert.ToBoolean(PlayerPrefs.GetInt("soundFx", 1));
    }

    private AudioClip getAudioClip(string se) {
        // Resources.Load returns null when no clip exists at the path, which leaves the source
        // without a clip.
        var o = Resources.Load<AudioClip>("Sound/" + se);
        return o;
    }

    private AudioSource getAudioSource(string se) {
        AudioSource au;
        if (!recyclePool.TryGetValue(se, out au)) {
            // Each name gets its own AudioSource component on this GameObject, and it is kept for
            // later calls.
            au = gameObject.AddComponent<AudioSource>();
            au.clip = getAudioClip(se);
            recyclePool.Add(se, au);
        }
        return au;
    }
    #endregion
}
