/*
 * Base for quest display rules: the constructor stores the category and passes the condition
 * string to the subclass parser.
 */
namespace Donku.Quest.Model
{
	public abstract class QuestDisplayCondition
	{
		protected DonkuQuestCatagory _cat;
		
		public QuestDisplayCondition(DonkuQuestCatagory catagory, string condition)
		{
			_cat = catagory;
			ParseDisplayCondition(catagory, condition);
		}

		public abstract void ParseDisplayCondition(DonkuQuestCatagory catagory, string condition);

		public abstract bool CanDisplay();

	}
}
