/*
 * Abstract quest holding the id, text, rewards, category, priority and a list of progress
 * conditions. The constructor stores these values and then calls the subclass's parseCondition
 * with the raw condition string. Subclasses supply the lifecycle callbacks, completion and expiry
 * checks, and the display rule.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Donku.Quest.Model
{
	public abstract class Quest
	{
		#region refactor
		protected string title = string.Empty;
		protected string content = string.Empty;
		
		protected int questID = -1;
		
		protected int rewardXp;
		
		protected int rewardCoin;
		
		protected int rewardGem;
		
		protected int category;
		
		/// <summary>
		/// Defaults to int.MaxValue, but the constructor always overwrites it.
		/// </summary>
		protected int priority = int.MaxValue;
		
		/// <summary>
		/// Initialised by the field initializer, so the list already exists when the constructor
		/// calls parseCondition.
		/// </summary>
		protected List<QuestCondition> conditions = new List<Model.QuestCondition>();
		
		public Quest(int _id,
		             string _title, 
		             string _content, 
		             string _cond, 
		             int _xp, 
		             int _coin, 
		             int _gem,
		             int _category,
		             int _priority)
		{
			questID = _id;
			
			title = _title;
			
			content = _content;
						
			rewardXp = _xp;
			
			rewardCoin = _coin;
			
			rewardGem = _gem;

			category = _category;
			
			priority = _priority;
			
			// This virtual call runs before the derived constructor body, so subclass fields are
			// not yet assigned when parseCondition executes.
			parseCondition(_cond);
		}
		
		public abstract void parseCondition(string cond);

		#endregion
		
		public abstract void onRepied(Quest q);
		
		public abstract void onAsk(Quest q);
		
		public abstract void onAcceptQuest(Quest q);
		
		public abstract void onCheckQuestFinish(params object[] value);
		
		public abstract void onFinish(Quest q);
		
		public abstract bool checkIsDone();
		
		public abstract bool isExpired();
		
		public abstract bool CanDisplay();
	}
}
