using System;
using UnityEngine;

// Background music: one looping track at a time, from Resources/Sound/bgm<index>. The on/off
// switch is kept in PlayerPrefs ("bgm"); while off, the chosen track waits silently.
public class BGMManager : MonoBehaviour
{
    bool isEnabled = true;
    AudioSource source;
    int current = -1;

    void Awake()
    {
        DontDestroyOnLoad(this);
        source = gameObject.AddComponent<AudioSource>();
        source.loop = true;
        isEnabled = Convert.ToBoolean(PlayerPrefs.GetInt("bgm", 1));
    }

    public bool IsEnabled
    {
        get { return isEnabled; }
        set
        {
            isEnabled = value;
            PlayerPrefs.SetInt("bgm", Convert.ToInt32(value));
            PlayerPrefs.Save();
            if (value)
                ResumeBGM();
            else
                StopBGM();
        }
    }

    // A track that is already playing goes on.
    public void LoopBGMSimple(int index)
    {
        if (index != current)
        {
            current = index;
            source.clip = Resources.Load<AudioClip>("Sound/bgm" + index);
            source.Stop();
        }
        ResumeBGM();
    }

    public void ResumeBGM()
    {
        if (isEnabled && source.clip != null && !source.isPlaying)
            source.Play();
    }

    public void StopBGM()
    {
        source.Stop();
    }
}
