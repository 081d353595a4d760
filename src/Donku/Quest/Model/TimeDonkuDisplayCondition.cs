/*
 * Shows a quest only within an hour window of local time, read from JSON as starttime and endtime.
 */
using System;
using LitJson;

namespace Donku.Quest.Model
{
	public class TimeDonkuDisplayCondition : QuestDisplayCondition
	{
		private int startTime = -1;
		private int endTime = -1;
		private string[] keys = ("starttime$endtime").Split('$');
		public TimeDonkuDisplayCondition(DonkuQuestCatagory catagory, string condition) : base(catagory, condition)
		{
			
		}

		/// <summary>
		/// When endTime is above startTime, the window runs from start (inclusive) to end
		/// (exclusive): 9 and 17 allow hours 9 to 16. Otherwise it wraps midnight: 22 and 6 allow
		/// 22, 23 and 0 to 5. A -1 bound makes its own comparison fail.
		/// </summary>
		public override bool CanDisplay()
		{
			if (endTime > startTime)
			{
				return DateTime.Now.Hour >= startTime && startTime != -1 && (DateTime.Now.Hour < endTime && endTime != -1); 	
			}
			else
			{
				return (DateTime.Now.Hour < (endTime) && endTime != -1) || (DateTime.Now.Hour >= startTime && startTime != -1); 	
			}

		}

		public override void ParseDisplayCondition(DonkuQuestCatagory catagory, string condition)
		{
			JsonData json = JsonMapper.ToObject(condition);
			startTime = json.GetChild(keys[0]).AsInt32(-1);
			endTime = json.GetChild(keys[1]).AsInt32(-1);
		}
	}
}
