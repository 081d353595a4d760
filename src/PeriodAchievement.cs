/*
 * An achievement whose start and end times are parsed from AdditionalDatas; CheckAchievement never
 * completes it.
 */
using System;

public class PeriodAchievement : BaseAchievement
{
    private DateTime startDate;
    private DateTime endDate;
    public PeriodAchievement(AcheivementData data):base(data)
    {
        string startString = Convert.ToString(_data.AdditionalDatas["starttime"]);
        string endString = Convert.ToString(_data.AdditionalDatas["endtime"]);
        startDate = CreateDateTime(startString);
        endDate = CreateDateTime(endString);
    }

    public DateTime StartDate => startDate;
    public DateTime EndDate => endDate;

    /// <summary>
    /// Expects six dash-separated integers in the order year, month, day, hour, minute, second.
    /// With fewer than six parts the indexing throws, and the resulting DateTime has an unspecified
    /// Kind.
    /// </summary>
    public static DateTime CreateDateTime(string s)
    {
        string[] dataArray = s.Split('-');
        return new DateTime(int.Parse(dataArray[0]), int.Parse(dataArray[1]), int.Parse(dataArray[2]),
            int.Parse(dataArray[3]), int.Parse(dataArray[4]), int.Parse(dataArray[5]));
    }
    public override bool CheckAchievement(params object[] obj)
    {
        return false;
    }

    public override void Reset()
    {

    }
    
} // class
