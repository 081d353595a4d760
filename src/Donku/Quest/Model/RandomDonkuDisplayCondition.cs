/*
 * Display rule that ignores its condition string and lets the quest show at all times.
 */
namespace Donku.Quest.Model
{
	public class RandomDonkuDisplayCondition : QuestDisplayCondition 
	{
		public RandomDonkuDisplayCondition(DonkuQuestCatagory catagory, string condition) : base(catagory, condition)
		{
			
		}

		public override bool CanDisplay()
		{
			return true;
		}

		public override void ParseDisplayCondition(DonkuQuestCatagory catagory, string condition)
		{
			
		}
	}
}
