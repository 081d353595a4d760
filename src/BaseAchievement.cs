/*
 * Abstract base for an achievement's progress state: its definition, done count, done and claimed
 * flags, finish time and seed. Subclasses decide how events advance progress and what a reset
 * clears.
 */
using System;
 
	public abstract class BaseAchievement
	{
        protected AcheivementData _data;
		protected float doneTimes;
		protected bool isDone;
		protected bool isGet;
        /// <summary>
        /// Defaults to DateTimeHelper.ToUnixTime of today's UTC date.
        /// </summary>
        protected long finishDate = DateTimeHelper.ToUnixTime(DateTime.UtcNow.Date);
        /// <summary>
        /// Stays int.MaxValue until a subclass or AchievementController.SetData assigns the
        /// weekday.
        /// </summary>
        protected int randomSeed = int.MaxValue;
	    
		public BaseAchievement()
		{ 
		}

        public BaseAchievement(AcheivementData data)
        {
            this._data = data;
        }

        public void SetData(int id, float doneTimes, bool isOpen, bool isGet)
		{		
		}

        public AcheivementData Data
        {
            get { return _data; }
            set { _data = value; }
        }

		public bool IsDone
		{
			get
			{
				return isDone;
			}

			set
			{
				isDone = value;
			}
		}

        public virtual float DoneTime
		{
			get
			{
				return doneTimes;
			}

			set
			{
				doneTimes = value;
			}
		}

		public bool IsGet
		{
			get
			{
				return isGet;
			}

			set
			{
				isGet = value;
			}
		}

        public long FinishDate
        {
            get { return finishDate; }
            set { finishDate = value; }
        }

		/// <summary>
		/// Virtual so subclasses can override the amount; DailyAchievement hides it with new
		/// instead.
		/// </summary>
		public virtual float Reward
		{
			get
			{
				return _data.RewardPerEach;
			}
		}

        public int RandomSeed
        {
            get { return randomSeed; }
            set { randomSeed = value; }
        }
        public abstract void Reset();
        public abstract bool CheckAchievement(params object[] obj);
	}
