/*
 * Display rule for compulsory quests: it ignores its condition text and always allows display, so
 * these quests are never hidden.
 */
using UnityEngine;
using LitJson;

namespace Donku.Quest.Model
{
	public class CompulsoryDisplayCondition : QuestDisplayCondition
	{
		public CompulsoryDisplayCondition (DonkuQuestCatagory catagory,string condition):base(catagory,condition)
		{
		}
		
		public override bool CanDisplay ()
		{
			return true;
		}
		
		public override void ParseDisplayCondition (DonkuQuestCatagory catagory, string condition)
		{
			
		}
		
	}
}
