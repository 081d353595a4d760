// Stand-in for the Unity engine: AudioSource. Plain: it plays nothing, but a clip it plays lasts the clip's
// length on the stand-in clock (isPlaying), or until stopped when it loops. UnPause resumes only a paused clip.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        bool m_Playing, m_Paused;
        float m_End, m_Left;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float spatialBlend { get; set; }
        public bool isPlaying { get { return m_Playing && (loop || Time.time < m_End); } }

        public void Play()
        {
            if (clip == null) return;
            m_Playing = true;
            m_Paused = false;
            m_End = Time.time + (m_Left > 0f ? m_Left : clip.length);
            m_Left = 0f;
        }
        public void Pause()
        {
            m_Paused = isPlaying;
            if (isPlaying) m_Left = m_End - Time.time;
            m_Playing = false;
        }
        public void UnPause() { if (m_Paused) Play(); }
        public void Stop() { m_Playing = false; m_Paused = false; m_Left = 0f; }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            m_Playing = true;
            m_End = Mathf.Max(isPlaying ? m_End : 0f, Time.time + clip.length);
        }
    }
}
