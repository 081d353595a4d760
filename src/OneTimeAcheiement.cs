/*
 * A single goal achievement that accumulates amounts for a matching category and action until the
 * donetime target is reached.
 */
using System;

public class OneTimeAcheiement : BaseAchievement
{
    public OneTimeAcheiement(AcheivementData data):base(data)
    {
    }

    /// <summary>
    /// obj holds [0] the category, [1] the action and [2] an object[] of item id and float amount.
    /// An itemID of -1 in the data accepts any item. For example, with donetime 10, DoneTime 8 and
    /// an amount of 2.5, the total reaches 10.5 and the achievement completes.
    /// </summary>
    public override bool CheckAchievement(params object[] obj)
    {
        int catrgory = (int)obj[0];
        int doAction = (int)obj[1];
        object[] args = (object[])obj[2];
        int itemID = (int)args[0];
        float exp = (float)args[1];
        if (catrgory == _data.Category && _data.Type == doAction)
        {
            if (doAction == 0 || doAction == 1)
            {
                int targetTime = Convert.ToInt32(_data.AdditionalDatas["donetime"]);
                int additionItemID = Convert.ToInt32(_data.AdditionalDatas["itemID"]);
                if (additionItemID == itemID || additionItemID == -1)
                {				
					doneTimes += exp;
					finishDate = DateTimeHelper.ToUnixTime(DateTime.UtcNow);
                }
                if (DoneTime >= targetTime)
                {
                    this.isDone = true;
                    finishDate = DateTimeHelper.ToUnixTime(DateTime.UtcNow);
                    return true;
                }
            }
        }
        return false;
    }

    public override void Reset()
    {
   
    }

    public override float Reward => _data.RewardPerEach;
} // class
