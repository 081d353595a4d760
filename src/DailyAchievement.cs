/*
 * A daily achievement whose target count is drawn at random from its extra settings. It completes
 * once enough matching item events arrive, and Reset clears progress and draws a new target.
 */
using System;
using SimpleJSON;
using UnityEngine;


public class DailyAchievement : BaseAchievement
{
    float randomDoneTime = 1;

    public DailyAchievement(AcheivementData data)
        :base(data)
    {
        randomSeed = (int)DateTime.UtcNow.DayOfWeek;
        // Seeding Unity's shared generator with the UTC weekday makes daily achievements with the
        // same range draw the same target on a given weekday.
        UnityEngine.Random.seed = randomSeed;

        if (_data != null)
        {
            if (_data.AdditionalDatas.ContainsKey("mindonetime"))
            {
                var min = Convert.ToSingle(_data.AdditionalDatas["mindonetime"]);
                // maxdonetime must exist whenever mindonetime does, or this lookup throws.
                var max = Convert.ToSingle(_data.AdditionalDatas["maxdonetime"]);

                // The integer Range excludes its maximum, so min 3 and max 6 give 3, 4 or 5.
                // Without these settings the target stays 1.
                randomDoneTime = UnityEngine.Random.Range((int)min, (int)max);
            }
        }
    }

	public override bool CheckAchievement (params object[] obj)
    {
        int category = (int)obj[0];
        int type = (int)obj[1];
        object[] obj2 = (object[])obj[2];
		int srcItemId = (int)obj2[0];

		if (category == _data.Category && _data.Type == type)
		{
			if (type == 0 || type == 1) //if count, time
			{
                int mydoneTime = (int)randomDoneTime;

                int dstItemId = Convert.ToInt32(_data.AdditionalDatas["itemID"]);  
				// An itemID of -1 accepts any item.
				if (dstItemId == srcItemId || dstItemId == -1)
				{
                    doneTimes++;
                    finishDate = DateTimeHelper.ToUnixTime(DateTime.UtcNow);
				
					// Example: with a target of 4, the fourth matching event sets isDone and
					// returns true.
					if(doneTimes >= mydoneTime)
					{
						isDone = true;
					}
                    return isDone;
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
        randomSeed = (int)DateTime.UtcNow.DayOfWeek;
        UnityEngine.Random.seed = randomSeed;
        if (_data != null)
        {
            if (_data.AdditionalDatas.ContainsKey("mindonetime"))
            {
                var min = Convert.ToSingle(_data.AdditionalDatas["mindonetime"]);
                var max = Convert.ToSingle(_data.AdditionalDatas["maxdonetime"]); 
                randomDoneTime = UnityEngine.Random.Range((int)min, (int)max);
            } 
        }
         
    }

    public float RandomDoneTime
    {
        get { return randomDoneTime; }
        set { randomDoneTime = value; }
    }

    /// <summary>
    /// Hides the base property rather than overriding it. RewardPerEach times the target comes back
    /// only through a DailyAchievement reference; a BaseAchievement reference gives RewardPerEach
    /// alone.
    /// </summary>
    public new virtual float Reward
    {
        get
        {
            return _data.RewardPerEach * randomDoneTime;
        }
    }
     
}
