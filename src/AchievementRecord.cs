/// <summary>
/// Counts how often an open record matches an event's category and type. After each match it closes
/// itself until LoadData reopens it.
/// </summary>
public class AchievementRecord
{
    private readonly AcheivementData achievementData;

    private int doneTimes;
    private bool isOpen;

    public AchievementRecord(AcheivementData data)
    {
        achievementData = data;
    }
    
    public bool IsOpen
    {
        get
        {
            return isOpen;
        }
    }

    public int DoneTimes
    {
        get
        {
            return doneTimes;
        }
    }

    public void LoadData(int doneTimes, bool isOpen)
    {
        this.doneTimes = doneTimes;
        this.isOpen = isOpen;
    }

    /// <summary>
    /// Example: when the record is open and both category and type match, doneTimes goes from 0 to
    /// 1, and later calls return false until it is reopened.
    /// </summary>
    public bool DoAchievement(int category, int type)
    {
        if (false == isOpen)
        {
            return false;
        }

        if (category != achievementData.Category)
        {
            return false;
        }

        if (type != achievementData.Type)
        {
            return false;
        }

        doneTimes++;
        isOpen = false;
        return true;
    }
}
