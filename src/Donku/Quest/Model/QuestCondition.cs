/*
 * Mutable progress record for one quest requirement: the target item id and count, the running
 * count, a done flag, and a start time in Unix seconds. It is filled by DonkuQuest.parseCondition
 * and updated by onCheckQuestFinish.
 */
namespace Donku.Quest.Model
{
    public class QuestCondition
    {
		private int itemid;
		private int doneTime;
		private bool isDone;
		private int curDoneTime;
		private long lastStartTime;
		
		public QuestCondition()
		{
			
		}
		
	public int Itemid
	{
		get
		{
			return this.itemid;
		}
		set
		{
			this.itemid = value;
		}
	}
		
	public int DoneTime
	{
		get
		{
			return this.doneTime;
		}
		set
		{
			this.doneTime = value;
		}
	}
		
	public bool IsDone
	{
		get
		{
			return this.isDone;
		}
		set
		{
			this.isDone = value;
		}
	}
		
	public int CurDoneTime
	{
		get
		{
			return this.curDoneTime;
		}
		set
		{
			this.curDoneTime = value;
		}
	} 
		
	/// <summary>
	/// DonkuQuest.isExpired treats a value of zero or less as not started.
	/// </summary>
	public long LastStartTime
	{
		get
		{
			return this.lastStartTime;
		}
		set
		{
			this.lastStartTime = value;
		}
	}
    }
}
