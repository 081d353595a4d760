/*
 * Concrete quest for the Donku pools. The base constructor parses the JSON progress condition into
 * a QuestCondition, and parseDisplayCondition picks a display-rule class by pool.
 * onCheckQuestFinish adds reported progress to matching conditions, checkIsDone reads their IsDone
 * flags, and onFinish marks the quest claimed and runs a per-id scene action. Expiry is measured
 * from the first condition's LastStartTime.
 */
using UnityEngine;
using SimpleJSON;
using SytaLor.Notification;
using System;

namespace Donku.Quest.Model
{
	public class DonkuQuest : Quest
	{
		private int code;
		private int order;
		private bool isClaimed = false;
		QuestDisplayCondition viewCondition = null;
		DonkuQuestPool questPool;
		
		public DonkuQuest(int _id, 
		                  string _title, 
		                  string _content, 
		                  string _cond, 
		                  int _xp, 
		                  int _coin, 
		                  int _gem, 
		                  int _code,
		                  int _order,
		                  int _category,
		                  int _priority)
			:base(_id,_title,_content,_cond,_xp,_coin,_gem,_category,_priority)
		{
			code = _code;
			order = _order;
		}
		
		/// <summary>
		/// Called from the base constructor, before code and order are assigned. It adds exactly
		/// one condition from the itemID and donetime keys.
		/// </summary>
		public override void parseCondition (string cond)
		{
			JSONNode n = JSONNode.Parse(cond);
			
			int itemId = n["itemID"].AsInt;
			
			int doneTime = n["donetime"].AsInt;
			
			QuestCondition q = new QuestCondition();
			
			q.Itemid = itemId;
			
			q.DoneTime = doneTime;
			
			conditions.Add(q);
		}
		
		/// <summary>
		/// Must run before CanDisplay, because viewCondition starts null. The quest's integer
		/// category is cast to DonkuQuestCatagory for the rule. A pool with no case leaves
		/// viewCondition unchanged but still records the pool.
		/// </summary>
		public void parseDisplayCondition(string displayCondition,DonkuQuestPool pool)
		{
			switch(pool)
			{
				case DonkuQuestPool.Compusolory:
					viewCondition = new CompulsoryDisplayCondition((DonkuQuestCatagory)category,displayCondition);
					break;
				case DonkuQuestPool.Donku:
					viewCondition = new DonkuDisplayCondition((DonkuQuestCatagory)category,displayCondition);
					break;
				case DonkuQuestPool.Place:
					viewCondition = new TierDonkuDisplayCondition((DonkuQuestCatagory)category,displayCondition);
					break;
				case DonkuQuestPool.Time:
					viewCondition = new TimeDonkuDisplayCondition((DonkuQuestCatagory)category,displayCondition);
					break;
				case DonkuQuestPool.Random:
					viewCondition = new TimeDonkuDisplayCondition((DonkuQuestCatagory)category,displayCondition);
					break;
			}
			
			questPool = pool;
		}
		
		public override void onRepied (Quest q)
		{
		}
		
		public override void onAsk (Quest q)
		{
		}
		
		public override void onAcceptQuest (Quest q)
		{
		}
		
		
		/// <summary>
		/// values must hold three boxed ints: category, item id and the amount of progress to add.
		/// Other types fail the unboxing cast.
		/// </summary>
		public override void onCheckQuestFinish (params object[] values)
		{
			int catagory = (int)values[0];
			
			int itemId = (int)values[1];
			
			int doDoneTime = (int)values[2];
			
			for(int i = 0; i < conditions.Count ; i ++)
			{
				QuestCondition q = conditions[i];
				
				if(category == catagory)
				{
					// A condition item id of -1 accepts any reported item.
					if(q.Itemid == itemId || q.Itemid == -1)
					{
						// A condition completes only when the running total lands exactly on
						// DoneTime. For example, with DoneTime 3 and CurDoneTime 2, adding 1 gives
						// 3 and sets IsDone; adding 2 gives 4, which adds to the total but leaves
						// IsDone false.
						if(q.DoneTime == (q.CurDoneTime + doDoneTime))
						{
							q.CurDoneTime = q.CurDoneTime + doDoneTime;
							
							q.IsDone = true;
						}
						else
						{
							q.CurDoneTime = q.CurDoneTime + doDoneTime;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Sets IsClaimed before running the navigation side effects in DoFinishCallback.
		/// </summary>
		public override void onFinish (Quest q)
		{
			//DoFinishCallback
			this.isClaimed = true;
			DoFinishCallback();
		}
		

		
		public void DoFinishCallback()
		{
			// Ids 5 and 9 go back a scene. Id 8 calls OnBack only if a HomeLayer instance exists;
			// other ids do nothing.
			if(this.Id == 5 || this.Id == 9)
			{
				SceneManager.Instance.backScene();
			}
			else if(this.Id == 8 && HomeLayer.instance != null)
			{
				HomeLayer.instance.OnBack();
			}
		}
		
		
		
		public bool IsClaimed
		{
			get
			{
				return this.isClaimed;
			}
			set
			{
				this.isClaimed = value;
			}
		}

		/// <summary>
		/// True when every condition has IsDone set; with no conditions it also returns true.
		/// </summary>
		public override bool checkIsDone ()
		{
			bool isDone = true;
			
			for(int i = 0; i < conditions.Count ; i ++)
			{
				QuestCondition q = conditions[i];

				if (q.IsDone == false)
				{
					isDone = false;

					break;
				} 

			}
			
			return isDone;
		}
		
		
		

		
		/// <summary>
		/// Gets or sets the content.
		/// </summary>
		/// <value>The content.</value>
		public string Content
		{
			get
			{
				return this.content;
			}
			set
			{
				this.content = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the code.
		/// </summary>
		/// <value>The code.</value>
		public int Code
		{
			get
			{
				return this.code;
			}
			set
			{
				this.code = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the order.
		/// </summary>
		/// <value>The order.</value>
		public int Order
		{
			get
			{
				return this.order;
			}
			set
			{
				this.order = value;
			}
		}
		
		/// <summary>
		/// Gets the catagory.
		/// </summary>
		public int Catagory
		{
			get
			{
				return this.category;
			}
		}
		
		public int Priority
		{
			get
			{
				return this.priority;
			}
		}
		/// <summary>
		/// Gets the id.
		/// </summary>
		public int Id
		{
			get
			{
				return this.questID;
			}
		}
		
		/// <summary>
		/// Returns null for an index at or past the end.
		/// </summary>
		public QuestCondition GetCondition(int idx)
		{
			if(idx < conditions.Count)
			{
				return conditions[idx];
			}
			
			return null;
		}
		
		///<summary>
		///XP reward
		///</summary>
		public int XP
		{
			get{return this.rewardXp;}
		}
		
		///<summary>
		///Money reward
		///</summary>	
		public int Money
		{
			get{return this.rewardCoin;}
		}
		
		///<summary>
		///Gem reward
		///</summary>
		public int Gems
		{
			get{return this.rewardGem;}
		}

		/// <summary>
		/// A LastStartTime of zero or less counts as not started, so the quest is not expired.
		/// Otherwise it is expired once the seconds since that Unix time exceed
		/// MISSION_EXPIRE_TIME.
		/// </summary>
		public override bool isExpired()
		{
			if (this.GetCondition(0).LastStartTime <= 0)
				return false;
			return TimeSpanAccurate.ToAccurateSecondF (DateTime.UtcNow - DateTimeHelper.FromUnixTime (this.GetCondition(0).LastStartTime)) > GDSetting.datas ["MISSION_EXPIRE_TIME"];
		}
		
		public DonkuQuestPool DonkuQuestPool
		{
			
			get{return questPool;}
		}
		
		/// <summary>
		/// Delegates to the rule chosen in parseDisplayCondition.
		/// </summary>
		public override bool CanDisplay()
		{
			return viewCondition.CanDisplay();
		}
	}
	
	}
