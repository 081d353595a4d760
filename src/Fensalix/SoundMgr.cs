// The music and sound switches of the settings popup.
public class SoundMgr
{
    public static readonly SoundMgr instance = new SoundMgr();

    public bool IsMusicOn { get; private set; } = true;
    public bool IsSoundOn { get; private set; } = true;

    public void setMusicOnOff(bool on)
    {
        IsMusicOn = on;
    }

    public void setSoundOnOff(bool on)
    {
        IsSoundOn = on;
    }
}
