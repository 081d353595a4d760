/// <summary>
/// Holds read-only static details for one song: id, name, style, script name, difficulty, unlock
/// value, star score thresholds and bpm values, all set by the constructor.
/// </summary>
public class MusicStaticData
{
    private int _id;
    public int Unlock
    {
        get { return _unlock; }
    }

    public int Id
    {
        get { return _id; }
    }

    public string SongName
    {
        get { return _songName; }
    }

    public string Style
    {
        get { return _style; }
    }

    public string ScrName
    {
        get { return _scrName; }
    }

    public float Difficulty
    {
        get { return _difficulty; }
    }

    public int[] StarScore
    {
        get { return _starScore; }
    }

    public int[] Bpm
    {
        get { return _bpm; }
    }

    private string _songName;
    private string _style;
    private float _difficulty;

    private string _scrName;
    private int _unlock;

    /// <summary>
    /// These three-element defaults are replaced by whatever arrays the constructor receives, so
    /// the final length depends on the caller.
    /// </summary>
    private int[] _starScore = new int[ 3];
    private int[] _bpm = new int[ 3];

    public MusicStaticData(int id, string name, string style, float diff, int[] star, int[] bpm, string scrName,int unlock)
    {
        _id = id;
        _songName = name;
        _style = style;
        _difficulty = diff;
        // Arrays are stored as given, so StarScore and Bpm return the caller's arrays and changes
        // through either side are seen by both.
        _starScore = star;
        _bpm = bpm;
        _scrName = scrName;
        _unlock = unlock;
    }
}
