/*
 * An achievement counted in cycles. Each matching action adds one to both the total and the cycle
 * count, and the achievement is done when the cycle count reaches donetime. OnCycleFinish starts a
 * new cycle until the total, donetime × cycle, is reached. Setting DoneTime rebuilds the cycle
 * count from the total.
 */
using System;

public class VideoAchievement : BaseAchievement
{
    private int totalDoneTime;
    private int targetDoneTime;
    private int cycleDoneTime;
    private int cycle = 1;

    /// <summary>
    /// When either key is missing, the target is 0, cycle is 1 and the total is 0.
    /// </summary>
    public VideoAchievement(AcheivementData data):base(data)
    {
        if(_data != null && _data.AdditionalDatas.ContainsKey("donetime") &&_data.AdditionalDatas.ContainsKey("cycle"))
        {
            targetDoneTime = Convert.ToInt32(_data.AdditionalDatas["donetime"]);
            cycle = Convert.ToInt32(_data.AdditionalDatas["cycle"]);
            totalDoneTime = targetDoneTime * cycle;
        }
    }

    public override bool CheckAchievement(params object[] obj)
    {
        int catrgory = (int)obj[0];
        int doAction = (int)obj[1];
        object[] args = (object[])obj[2];
        int itemID = (int)args[0];
        if (catrgory == _data.Category && _data.Type == doAction)
        {
            if (doAction == 0 || doAction == 1)
            {
                int targetTime = targetDoneTime;
                int additionItemID = Convert.ToInt32(_data.AdditionalDatas["itemID"]);
                if (additionItemID == itemID || additionItemID == -1)
                {
                    doneTimes ++;
                    cycleDoneTime ++;
                    finishDate = DateTimeHelper.ToUnixTime(DateTime.UtcNow);
                    if (cycleDoneTime >= targetTime)
                    {
                        this.isDone = true;
                    }
                    // Stays true on later matching calls until OnCycleFinish resets it.
                    return this.isDone;
                }
            }
        }
        return false;
    }

    public override void Reset()
    {
        IsGet = false;
            DoneTime = 0;
            IsDone = false;
    }


    /// <summary>
    /// Once the total is reached, the reset is skipped, so the achievement stays done.
    /// </summary>
    public void OnCycleFinish()
    {
        if (DoneTime >= totalDoneTime)
        {
            return;
        }
        IsGet = false;
        IsDone = false;
        this.cycleDoneTime = 0;
    }
    public int CycleDoneTime => cycleDoneTime;
    public int TargetDoneTime => targetDoneTime;
    public int TotalDoneTime => totalDoneTime;

    /// <summary>
    /// With target 3 and cycle 4 (total 12), setting 7 gives a cycle count of 7 % 3 = 1, and
    /// setting 12 gives 3. With a total of 0, the first branch is always taken, so the modulo never
    /// divides by zero.
    /// </summary>
    public override float DoneTime
    {
        get => base.DoneTime;
        set
        {
            base.DoneTime = value;
            if (base.DoneTime >= totalDoneTime)
            {
                cycleDoneTime = targetDoneTime;
            }
            else
            {
                cycleDoneTime = (int)base.DoneTime % targetDoneTime;
            }
           
        }

    }

} // class
