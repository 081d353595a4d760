/*
 * Simulates one virtual pet: its needs (hunger, fun, hygiene, energy, sickness, death), its
 * growth-stage tuning read once from GDSetting, its personality and stat attributes, exercise
 * timers, evolution and storage slots. CalculateGrowth advances the needs over elapsed minutes in
 * slices, and those slices drive sleep cycles, poo events, dirtiness, sickness and exercise
 * completion. Feeding and facilities go through CalcAttribute, which raises attributes, XP and the
 * owner's currency. Several setters clamp their value and then call TriggerUpdateEvent, which
 * notifies OnUpdate, the owning PlayerData and the emoji display. The end of an exercise is kept
 * as a Unix timestamp plus an McScheduler handle, and CheckEndExercise is where an exercise is
 * completed.
 */
using Donku.Quest.Controller;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// IdString, Exchange, Archive, Unarchive and CalculateGrowth read playerData without checking it,
/// so they expect the pet to have an owner.
/// </summary>
public class McPet
{
	private int _uid;
	
	/// <summary>
	/// Model code whose hundreds band sets growthState through the PID setter. Assigning the field
	/// directly skips that step and the history update.
	/// </summary>
	private int _pid = 1;
	public McPetDef.McPetGrowthState growthState;
	public PlayerData playerData;
	private bool isInitialized;

	private string alias = string.Empty;

	private McPetData mcPetData;

	private int xp;

	private float obesity;
	
	/// <summary>
	/// Kept in 0..100 by the Sickness setter; once it reaches sickVaildation, CalculateGrowth
	/// latches isSick.
	/// </summary>
	private float sickness;

	private float height ;

	private float weight ;

	/// <summary>
	/// Minutes left until the next poo roll. CalculateGrowth counts it down and adds pooTriggerTime
	/// back each time it goes negative.
	/// </summary>
	private float pooTime;

	/// <summary>
	/// Minutes until the pet wakes, with zero meaning awake; EnergySleepCycleCalculation and the
	/// WakeUpTime setter write it.
	/// </summary>
	private float wakeUpTime;
	/// <summary>
	/// Absolute end of the current exercise as a Unix timestamp from DateTimeHelper; 0 until one is
	/// set.
	/// </summary>
	private double exerciseEndTime = 0;
	/// <summary>
	/// UseFacility grants the facility's MultipleDonkuBuff once while this is set, then clears it.
	/// </summary>
	private bool hasMultiDonkuBuffAttribute;

	public event OnValueChanged OnUpdate;

	public event OnEvolution OnEvolution;

	public event Action<McPet> OnSleep;

	public event Action<McPet> OnAwake;

	public event Action<McPet> OnExerciseDone;

	public event Action<McPet> OnExerciseStart;

	public event Action<McPet> OnSick;

	public event Action<McPet> OnLevelUp;

	public event Action<bool> OnDirty;

	public event Action<bool> OnPoo;

	public event Action<McPetDef.DonkuEmojiFlag> OnEmojiChanged;

	//Evolution
	public static readonly float minDonkuAngry = GDSetting.datas["DONKU_ANGRY"]; //fun value which less than this "angry"
	public static readonly float donkuFunPerRug = GDSetting.datas["DONKU_FUN_PER_RUG"]; //Increase Fun pet, (Celebabbleve + Kindness)/400 time per per minute
	private static readonly float sleepEnergyVaildation = GDSetting.datas["DONKU_SLEEP_DURATION"];
	private static readonly float growthScaler = GDSetting.datas["DONKU_GROWTH_SCALER"];	// >1 -> faster, <1 -> slower

	private static readonly float hungerReducePerMin = GDSetting.datas["DONKU_HUNGER_REDUCT_PER_MINUTES"];//default 5
	private static readonly float hygieneReducePerMin = GDSetting.datas["DONKU_HYGIENE_REDUCT_PER_MINUTES"];//default 3
	private static readonly float sicknessAddPerMin = GDSetting.datas["DONKU_SICKNESS_INCREASE_PER_MINUTES"];
	private static readonly float deathAddPerMin = GDSetting.datas["DONKU_DEATH_INCREASE_PER_MINUTES"];

	private static readonly float slapFunReduce = GDSetting.datas["DONKU_SLAP_FUN_REDUCT"]; // should be %

	private static readonly float sickHygeineVaildation = GDSetting.datas["DONKU_SICK_HYGIENE_VAILDATION"];
	private static readonly float sickHungerVaildation = GDSetting.datas["DONKU_SICK_HUNGER_VAILDATION"];
	private static readonly float dirtyHygeineVaildation = GDSetting.datas["DONKU_DIRTY_HYGIENE_VAILDATION"];
	private static readonly float sickVaildation = GDSetting.datas["DONKU_SICKNESS_VAILDATION"];

	private static readonly float funPFeed = GDSetting.datas["DONKU_FUN_PER_FEED"];
	private static readonly float hygeinePFeed = GDSetting.datas["DONKU_HYGIENE_PER_FEED"];
	private static readonly float grownthIncreasePerMin = GDSetting.datas["DONKU_GROWTH_INCREASE_PER_MINUTES"];

	private static readonly float pooReduceHygieneScale = GDSetting.datas["DONKU_POO_REDUCE_HYGIENE_SCALE"];

	private static readonly float maxLevel = GDSetting.datas["DONKU_LEVEL_MAX"];

	private static readonly float favouriteBonus = GDSetting.datas["DONKU_WHITE_LIST_BONUS"];
	private static readonly float hateBonus = GDSetting.datas["DONKU_BLACK_LIST_BONUS"];

	public static readonly float upsetMin = GDSetting.datas["DONKU_UPSET"];
	public static readonly float happyMin = GDSetting.datas["DONKU_HAPPY"];

	// Baby Evolution
	private static readonly float babyClskeMax = GDSetting.datas["DONKU_CLSKE_BABY_MAX"];
	public static readonly float babyEvolutionGrowth = GDSetting.datas["DONKU_INITIAL_BABY_GROWTH"];
	private static readonly float babyEvoPersonalityCount = GDSetting.datas["DONKU_BABY_EVO_PERSONALITY_COUNT"];

	private static readonly float babyPooTriggerTime = GDSetting.datas["BABY_POO_TRIGGER_MINUTES"];
	private static readonly float babyPooHungerTheshold = GDSetting.datas["BABY_POO_TRIGGER_THESHOLD"];
	private static readonly float babyEnergyReducePerMin = GDSetting.datas["BABY_ENERGY_REDUCT_PER_MINUTES"];
	private static readonly float babyEnergyRecoverPerMin = GDSetting.datas["BABY_ENERGY_RECOVER_PER_MINUTES"];
	private static readonly float babyFunReductPerMin = GDSetting.datas["BABY_FUN_REDUCT_PER_MINUTES"];

	// Teen Evolution
	private static readonly float teenClskeMax = GDSetting.datas["DONKU_CLSKE_TEEN_MAX"];
	public static readonly float teenEvolutionGrowth = GDSetting.datas["DONKU_INITIAL_TEEN_GROWTH"];
	private static readonly float teenEvoPersonalityCount = GDSetting.datas["DONKU_TEEN_EVO_PERSONALITY_COUNT"];

	private static readonly float teenPooTriggerTime = GDSetting.datas["TEEN_POO_TRIGGER_MINUTES"];
	private static readonly float teenPooHungerTheshold = GDSetting.datas["TEEN_POO_TRIGGER_THESHOLD"];
	private static readonly float teenEnergyReducePerMin = GDSetting.datas["TEEN_ENERGY_REDUCT_PER_MINUTES"];
	private static readonly float teenEnergyRecoverPerMin = GDSetting.datas["TEEN_ENERGY_RECOVER_PER_MINUTES"];
	private static readonly float teenFunReductPerMin = GDSetting.datas["TEEN_FUN_REDUCT_PER_MINUTES"];

	// Adult Evolution
	private static readonly float adultClskeMax = GDSetting.datas["DONKU_CLSKE_ADULT_MAX"];
	
	private static readonly float adultPooTriggerTime = GDSetting.datas["ADULT_POO_TRIGGER_MINUTES"];
	private static readonly float adultPooHungerTheshold = GDSetting.datas["ADULT_POO_TRIGGER_THESHOLD"];
	private static readonly float adultEnergyReducePerMin = GDSetting.datas["ADULT_ENERGY_REDUCT_PER_MINUTES"];
	private static readonly float adultEnergyRecoverPerMin = GDSetting.datas["ADULT_ENERGY_RECOVER_PER_MINUTES"];
	private static readonly float adultFunReductPerMin = GDSetting.datas["ADULT_FUN_REDUCT_PER_MINUTES"];
	/// <summary>
	/// Each per-stage tuning property picks the Baby, Teen or Adult setting from the static values
	/// above and returns 0 for any other growthState, such as unknown.
	/// </summary>
	private float funReducePerMin
	{
		get
		{
			switch (growthState)
			{
				case McPetDef.McPetGrowthState.Baby:
					return babyFunReductPerMin;
				case McPetDef.McPetGrowthState.Teen:
					return teenFunReductPerMin;
				case McPetDef.McPetGrowthState.Adult:
					return adultFunReductPerMin;
				default:
					return 0; // IMPOSSIBLE;
			}
		}
	}
	/// <summary>
	/// Upper bound for the five personality attributes and the divisor in CalculateDelta, so every
	/// rate there is scaled by attribute / clskeMax of the current stage.
	/// </summary>
	private float clskeMax
	{
		get
		{
			switch (growthState)
			{
				case McPetDef.McPetGrowthState.Baby:
					return babyClskeMax;
				case McPetDef.McPetGrowthState.Teen:
					return teenClskeMax;
				case McPetDef.McPetGrowthState.Adult:
					return adultClskeMax;
				default:
					return 0; // IMPOSSIBLE
			}
		}
	}

	/// <summary>
	/// Growth target for the current stage. Evolution compares Level against it, and the XP setter
	/// caps xp at the experience for this level. Adult uses maxLevel, so an Adult's XP can grow to
	/// the level cap.
	/// </summary>
	public float evolutionLevel
	{
		get
		{
			switch (growthState)
			{
				case McPetDef.McPetGrowthState.Baby:
					return babyEvolutionGrowth;
				case McPetDef.McPetGrowthState.Teen:
					return teenEvolutionGrowth;
				case McPetDef.McPetGrowthState.Adult:
					return maxLevel;
				default:
					return 0; // IMPOSSIBLE
			}
		}
	}

	/// <summary>
	/// Only Baby and Teen have a value; every other stage, Adult included, gets 0.
	/// </summary>
	public float evolutionPersonalityCount
	{
		get
		{
			switch (growthState)
			{
				case McPetDef.McPetGrowthState.Baby:
					return babyEvoPersonalityCount;
				case McPetDef.McPetGrowthState.Teen:
					return teenEvoPersonalityCount;
				default:
					return 0; // IMPOSSIBLE
			}
		}
	}
	private float pooTriggerTime
	{
		get
		{
			switch (growthState)
			{
				case McPetDef.McPetGrowthState.Baby:
					return babyPooTriggerTime;
				case McPetDef.McPetGrowthState.Teen:
					return teenPooTriggerTime;
				case McPetDef.McPetGrowthState.Adult:
					return adultPooTriggerTime;
				default:
					return 0; // IMPOSSIBLE
			}
		}
	}
	private float pooHungerTheshold
	{
		get
		{
			switch (growthState)
			{
				case McPetDef.McPetGrowthState.Baby:
					return babyPooHungerTheshold;
				case McPetDef.McPetGrowthState.Teen:
					return teenPooHungerTheshold;
				case McPetDef.McPetGrowthState.Adult:
					return adultPooHungerTheshold;
				default:
					return 0; // IMPOSSIBLE
			}
		}
	}
	private float energyReducePerMin
	{
		get
		{
			switch (growthState)
			{
				case McPetDef.McPetGrowthState.Baby:
					return babyEnergyReducePerMin;
				case McPetDef.McPetGrowthState.Teen:
					return teenEnergyReducePerMin;
				case McPetDef.McPetGrowthState.Adult:
					return adultEnergyReducePerMin;
				default:
					return 0; // IMPOSSIBLE
			}
		}
	}
	private float energyRecoverPerMin
	{
		get
		{
			switch (growthState)
			{
				case McPetDef.McPetGrowthState.Baby:
					return babyEnergyRecoverPerMin;
				case McPetDef.McPetGrowthState.Teen:
					return teenEnergyRecoverPerMin;
				case McPetDef.McPetGrowthState.Adult:
					return adultEnergyRecoverPerMin;
				default:
					return 0; // IMPOSSIBLE
			}
		}
	}

	private bool isInFrontOfPlayer;
	/// <summary>
	/// While true, EnergySleepCycleCalculation drains energy as it does during exercise and keeps
	/// the pet awake.
	/// </summary>
	public bool IsInFrontOfPlayer
	{
		get
		{
			return isInFrontOfPlayer;
		}
		set
		{
			isInFrontOfPlayer = value;
		}
	}
	/// <summary>
	/// Cleared by EatFood. While set, TriggerEmotionDisplay shows the milk emoji ahead of every
	/// mood.
	/// </summary>
	private bool isFeedMilk;
	private bool isInRange;
	/// <summary>
	/// Indexed by (int)growthState, so the stages must map to indexes 0..3. A -1 marks a stage the
	/// pet has not reached; the PID setter and Evolution write the current PID into the slot for
	/// the current stage.
	/// </summary>
	private int[] _evolutionHistory = new int[] { -1, -1, -1, -1 };

	public int[] EvolutionHistory
	{
		get
		{
			return _evolutionHistory;
		}
	}

	private McPetDef.McPetStatus _status;

	public McPetDef.McPetStatus Status
	{
		get
		{
			return this._status;
		}
		set
		{
			this._status = value;
		}
	}
	private bool isDirty;
	/// <summary>
	/// Each assignment raises an update event. Setting true also asks TutorialMgr to check the
	/// bathing tutorial, so every dirty slice in CalculateGrowth repeats both.
	/// </summary>
	public bool IsDirty
	{
		get
		{
			return isDirty;
		}
		set
		{
			isDirty = value;
			if (isDirty)
			{
				TutorialMgr.instance.CheckFirstRunTutorial(McDef.TutorialId.bathing);
			}
			TriggerUpdateEvent(McPetDef.UpdatedProperty.Hungry);
		}
	}

	private bool isSick;
	private bool isSleep;
	private bool isActive;

	private float strengh = GDSetting.datas["DONKU_INITAL_STRENGH"];
	/// <summary>
	/// Strengh, Agility and Stamina are clamped to 0..200 and, unlike the needs, raise no update
	/// event.
	/// </summary>
	public float Strengh
	{
		get
		{
			return strengh;
		}
		set
		{
			strengh = Mathf.Clamp(value, 0, 200);
		}
	}

	private float agility = GDSetting.datas["DONKU_INITAL_AGILITY"];
	public float Agility
	{
		get
		{
			return agility;
		}
		set
		{
			agility = Mathf.Clamp(value, 0, 200);
		}
	}

	private float stamina = GDSetting.datas["DONKU_INITAL_STAMINA"];

	public float Stamina
	{
		get
		{
			return stamina;
		}
		set
		{
			stamina = Mathf.Clamp(value, 0, 200);
		}
	}

	public string Alias
	{
		get
		{
			return alias;
		}
		set
		{
			alias = value;
			TriggerUpdateEvent(McPetDef.UpdatedProperty.Alias);
		}
	}

	public bool IsSleeped
	{
		get { return isSleep; }
	}

	/// <summary>
	/// Negative values become 0, and isSleep follows: a positive wake-up time marks the pet asleep
	/// and 0 marks it awake. OnSleep and OnAwake are not raised here.
	/// </summary>
	public float WakeUpTime
	{
		get
		{
			return wakeUpTime;
		}
		set
		{
			wakeUpTime = Math.Max(0, value);
			isSleep = wakeUpTime > 0;
		}
	}

	/// <summary>
	/// Reentrancy guard for CheckEndExercise, also read by the EndExerciseTime getter.
	/// </summary>
	private bool isCheckingEndExercise;

	/// <summary>
	/// McScheduler handle for the pending end-of-exercise callback; -1 means none, and only
	/// positive handles are removed.
	/// </summary>
	private int endExerciseScheduler = -1;

	/// <summary>
	/// Minutes remaining until exerciseEndTime, negative once it has passed. A read first runs
	/// CheckEndExercise, so reading can finish an overdue exercise. A write converts the minutes to
	/// a timestamp measured from now, cancels the old timeout and schedules a new one only for a
	/// positive value. For example, 5 schedules CheckEndExercise five minutes ahead, while -3
	/// stores a past timestamp and schedules nothing.
	/// </summary>
	public float EndExerciseTime
	{
		get
		{
			//Hack
			if (!isCheckingEndExercise) CheckEndExercise();
			return TimeSpanAccurate.ToAccurateMinuteF(DateTimeHelper.FromUnixTime(exerciseEndTime) - DateTime.UtcNow);
		}
		set
		{
			//Hack
			var sp = TimeSpanAccurate.FromMinute(value);
			exerciseEndTime = DateTimeHelper.ToUnixTimeFloat(DateTime.UtcNow + sp);

			if (McScheduler.Instance)
			{
				if (endExerciseScheduler > 0)
				{
					McScheduler.Instance.RemoveHandler(endExerciseScheduler);
					endExerciseScheduler = -1;
				}

				if (value > 0)
				{
					endExerciseScheduler = McScheduler.Instance.SetTimeout(sp,
						CheckEndExercise, McScheduler.ScheduleFlags.DoNotQueue);
				}
			}

			TriggerUpdateEvent(McPetDef.UpdatedProperty.ExerciseTime);
		}
	}

	/// <summary>
	/// Rebuilds the alarm from a timestamp set through EndExerciseTimeStamp. A timestamp already in
	/// the past gets no alarm, and the exercise then completes on the next CheckEndExercise run,
	/// such as from CalculateGrowth or the EndExerciseTime getter.
	/// </summary>
	public void InitOrTriggerEndExerciseTimer()
	{
		if (McScheduler.Instance)
		{
			if (endExerciseScheduler > 0)
			{
				McScheduler.Instance.RemoveHandler(endExerciseScheduler);
				endExerciseScheduler = -1;
			}

			var utcExerTime = DateTimeHelper.FromUnixTime(exerciseEndTime);
			if (utcExerTime > DateTime.UtcNow)
			{
				endExerciseScheduler = McScheduler.Instance.SetAlarm(utcExerTime,
					CheckEndExercise, McScheduler.ScheduleFlags.DoNotQueue);
			}
		}
	}

	/// <summary>
	/// Raw timestamp access with no scheduling; InitOrTriggerEndExerciseTimer arms the alarm
	/// afterwards.
	/// </summary>
	public double EndExerciseTimeStamp
	{
		get
		{
			return exerciseEndTime;
		}
		set
		{
			exerciseEndTime = value;
		}
	}

	private int exerciseId = -1;

	/// <summary>
	/// A value of 0 or below fires OnExerciseDone before storing, even when no exercise was
	/// running. A positive value fires OnExerciseStart after storing. CheckEndExercise treats any
	/// positive id as an exercise in progress.
	/// </summary>
	public int ExerciseId
	{
		get
		{
			return exerciseId;
		}
		set
		{
			//New: Begin of Exercise	Old: End of Exercise
			if (value <= 0)
			{
				OnExerciseDone.SafeInvoke(this);
			}

			this.exerciseId = value;

			//New: End of Exercise	Old: Begin of Exercise
			if (this.exerciseId > 0)
			{
				OnExerciseStart.SafeInvoke(this);
			}
		}
	}
	
	private int exerciseInstanceId = -1;

	/// <summary>
	/// UseFacility reads this to find the farm instance where dropped items appear, which is why
	/// CheckEndExercise resets it to -1 only after UseFacility.
	/// </summary>
	public int ExerciseInstanceId
	{
		get
		{
			return exerciseInstanceId;
		}
		set
		{
			exerciseInstanceId = value;
		}
	}

	public bool HasMultiDonkuBuff
	{
		get
		{
			return hasMultiDonkuBuffAttribute;
		}
		set
		{
			hasMultiDonkuBuffAttribute = value;
		}
	}

	/// <summary>
	/// Derives growthState from the code's band: for example 150 gives unknown, 250 Baby, 305 Teen
	/// and 412 Adult. A code outside those bands leaves growthState unchanged. The code is then
	/// stored in EvolutionHistory for the resulting stage.
	/// </summary>
	public int PID
	{
		get
		{
			return _pid;
		}

		set
		{
			this._pid = value;

			if (this._pid.InBetweenMin(100, 200))
			{
				this.growthState = McPetDef.McPetGrowthState.unknown;
			}
			else if (this._pid.InBetweenMin(200, 300))
			{
				this.growthState = McPetDef.McPetGrowthState.Baby;
			}
			else if (this._pid.InBetweenMin(300, 400))
			{
				this.growthState = McPetDef.McPetGrowthState.Teen;
			}
			else if (this._pid.InBetweenMin(400, 500))
			{
				this.growthState = McPetDef.McPetGrowthState.Adult;
			}

			EvolutionHistory[(int)this.growthState] = this._pid;
		}
	}

	public int UID
	{
		get
		{
			return _uid;
		}

		set
		{
			_uid = value;
		}
	}
	
	public string Name
	{
		get
		{
			return this._name;
		}

		set
		{
			this._name = value;
		}
	}


	public bool IsActive
	{
		get
		{
			return isActive;
		}
		set
		{
			isActive = value;
		}
	}

	/// <summary>
	/// 是否為目前選擇的寵物
	/// </summary>
	public bool IsSelected
	{
		// Without a playerData the pet is never selected. Assigning false does nothing; only true
		// changes the owner's CurrentPetID.
		get
		{
			if (playerData == null)
			{
				return false;
			}
			
			return playerData.CurrentPetID == _uid;
		}
		set
		{
			if (playerData != null)
			{
				if (value) playerData.CurrentPetID = this._uid;
			}
		}
	}

	/// <summary>
	/// Rolls each of the buff's ranges once and applies the results. Example: a Creativity roll of
	/// 7 with bonus 1.5 gives floor(10.5) = 10. With bonus 0, every attribute gain is 0 but XP,
	/// money and gems still arrive. The returned BuffResult reports the rolls, not what stuck: the
	/// setters clamp personality to clskeMax and stats to 200, so a capped pet gains nothing while
	/// the result still shows the roll.
	/// </summary>
	public BuffResult CalcAttribute(McBuff buff, float xpMultiplier = 1f, float bonus = 1)
	{
		// bonus scales only the eight attributes, each floored. XP uses xpMultiplier, while money
		// and gems are unscaled and go to the pet's player, when it has one.
		float creativity = Mathf.Floor(buff.Creativity.RandValue * bonus);
		float leadership = Mathf.Floor(buff.Leadership.RandValue * bonus);
		float sociability = Mathf.Floor(buff.Sociability.RandValue * bonus);
		float kindness = Mathf.Floor(buff.Kindness.RandValue * bonus);
		float endurance = Mathf.Floor(buff.Endurance.RandValue * bonus);
		float stamina = Mathf.Floor(buff.Stamina.RandValue * bonus);
		float strenth = Mathf.Floor(buff.Strengh.RandValue * bonus);
		float agility = Mathf.Floor(buff.Agility.RandValue * bonus);
		float xp = buff.Xp.RandValue * xpMultiplier;

		float money = buff.Money.RandValue;
		float gem = buff.Gem.RandValue;
    	
		this.Creativity += creativity;
		this.Leadership += leadership;
		this.Sociability += sociability;
		this.Kindness += kindness;
		this.Endurance += endurance;
		this.Stamina += stamina;
		this.Strengh += strenth;
		this.Agility += agility;
		if (this.playerData != null)
		{
			this.playerData.Money += Mathf.RoundToInt(money);
			this.playerData.Gems += Mathf.RoundToInt(gem);
		}
		this.XP += Mathf.RoundToInt(xp);
    	
    	// The {0:+#;-#;#} format prints a gain with its sign, such as +10 or -3, next to the new
    	// total.
    	Debug.LogFormat("[MCPet] C{0:+#;-#;#}={1} L{2:+#;-#;#}={3} S{4:+#;-#;#}={5} K{6:+#;-#;#}={7} E{8:+#;-#;#}={9} ID:{10}", creativity
			      , this.creativity, leadership, this.leadership, sociability, this.sociability, kindness, this.kindness, endurance, this.endurance, this.PID);
		Debug.LogFormat("[MCPet] STA{0:+#;-#;#}={1} STR{2:+#;-#;#}={3} AGI{4:+#;-#;#}={5} XP{6:+#;-#;#}={7} ${8:+#;-#;#}={9}", stamina, this.stamina
			      , strenth, this.strengh, agility, this.agility, xp, this.xp, money, this.playerData != null ? this.playerData.Money : 0);

		return new BuffResult(
			creativity,
			leadership,
			sociability,
			kindness,
			endurance,
			stamina,
			strenth,
			agility,
			Mathf.RoundToInt(xp),
			Mathf.RoundToInt(money));
	}

	private string _name = "Pet";

	/// <summary>
	/// Order matters here: the XP multiplier and the weight check both read hunger before
	/// PerformAction(Eat) adds food.Feed. Weight rises only when hunger was already at least 90, by
	/// Calories / 1500; for example, 600 calories adds 0.4. The HasBonus factor scales the
	/// attribute gains.
	/// </summary>
	public void EatFood(Food food)
	{
		AchievementController.Instance.DoAcheivement((int)AchievementController.AchievementCatagory.KAchCatagoryFood, 0, food.ID, 1f);
		QuestManager.Instance.checkQuestCondition((int)DonkuQuestCatagory.FeedFood, this.UID, food.ID);
		QuestManager.Instance.checkQuestCondition((int)DonkuQuestCatagory.FeedFoodByGroup, this.UID, food.GroupID);

		// --- analysis for food ---- //
		AnalyticsManager.LogAC("PLAYER_ATE_FOOD", food.ID.ToString());
		AnalyticsManager.Log("PLAYER_ATE_FOOD", food.ID.ToString());

		var buff = food.BuffAttribute;

		//add bonus for petdonku
		var bonus = HasBonus(food.ID);

		this.CalcAttribute(buff, CalculateXpMultiByHunger(food.Feed), bonus);
		if (this.hunger >= 90f)
		{
			if (food.Calories > 0)
			{
				//Kcal
				this.Weight += food.Calories / 1500f;
			}
		}

		this.PerformAction(McPetDef.McPetAction.Eat, food.Feed);
		Debug.Log(this.hunger.ToString());
		if (this.playerData != null)
		{
			this.playerData.requireSync = true;
		}
		// Writes the field directly, so no update event or emoji refresh follows.
		isFeedMilk = false;
	}

    /// <summary>
    /// Scales XP by the share of the feed value that fits under the hunger cap of 100. With hunger
    /// 80 and feed 40, the overflow is 20 and the multiplier is (40 - 20) / 40 = 0.5. With hunger
    /// 50 and feed 40 it is 1, and with hunger already at 100 it is 0.
    /// </summary>
    private float CalculateXpMultiByHunger(float parm)
    {
        float xpMulti = 1f;
        if(hunger +parm>100f){
            float newHunger = hunger + parm -100f;

            xpMulti = (parm-newHunger)/parm;
            return xpMulti;
        }
        return 1f;
    }
	/// <summary>
	/// Applies the facility buff with the HasBonus factor. When HasMultiDonkuBuff is set, it also
	/// applies the MultipleDonkuBuff unscaled, merges both into one BuffResult and clears the flag,
	/// so the extra buff counts once. A missing base buff leaves an empty result. When HomeLayer
	/// and GameWorld instances exist, the result becomes drop items shown at the farm instance
	/// named by ExerciseInstanceId.
	/// </summary>
	public void UseFacility(Facility f)
	{
		var buff = f.BuffAttribute;
		var result = new BuffResult();

		//add bonus for petdonku
		var bonus = HasBonus(f.ID);
		if (buff != null) result = CalcAttribute(buff, 1f, bonus); 

		if (hasMultiDonkuBuffAttribute)
		{
			buff = f.MultipleDonkuBuff;
			if (buff != null)
			{
				result.AddMore(CalcAttribute(buff, 1f, 1f));
			}
			hasMultiDonkuBuffAttribute = false;
		}
		if (this.playerData != null)
		{
			this.playerData.requireSync = true;
		}

		//溫泉訂單修正
		if (HomeLayer.instance != null && GameWorld.Instance != null)
		{        //回家後顯示掉落物品
			var drop = DropItemMgr.CreateDropItemData(result).Cast<DropItemData2D>().ToList();
			var instance = GameWorld.Instance.farm.GetInstance(this.ExerciseInstanceId);
			if (instance != null)
			{
				HomeLayer.instance.ShowDropItem(instance.ContentTransform.position, drop);
			}
		}

		// --- analysis for facility ---- //
		AnalyticsManager.LogAC("PLAYER_ATE_FOOD", f.ID.ToString());
		AnalyticsManager.Log("PLAYER_ATE_FOOD", f.ID.ToString());
	}
	/// <summary>
	/// Applies one interaction and marks the owner for sync. A Baby reacts only to Pet (temperature
	/// +0.05), Eat, Vaccine and Game; Feed, Slap and Bath do nothing to it. The method returns
	/// false only for Vaccine on a pet that is not sick, and true for everything else, even when
	/// nothing changed.
	/// </summary>
	public bool PerformAction(McPetDef.McPetAction action, float parameter = 0)
	{
		bool result = true;
		switch (action)
		{
			case McPetDef.McPetAction.Pet:
				if (this.growthState == McPetDef.McPetGrowthState.Baby)
				{
					this.Temperature += 0.05f;
				}
				else
				{
					this.Fun += donkuFunPerRug * 0.7f; //調整撫摸donku的Fun值加成
				}
				break;
			case McPetDef.McPetAction.Feed:
				if (this.growthState != McPetDef.McPetGrowthState.Baby)
				{
					this.Fun += funPFeed;
					this.Hygiene -= hygeinePFeed;
				}
				break;
			case McPetDef.McPetAction.Slap:
				if (this.growthState != McPetDef.McPetGrowthState.Baby)
				{
					this.Fun -= slapFunReduce;
				}
				break;
			case McPetDef.McPetAction.Bath:
				if (this.growthState != McPetDef.McPetGrowthState.Baby)
				{
					this.Hygiene = 100;
					this.IsDirty = false;
					if (OnDirty != null)
					{
						OnDirty(false);
					}
				}
				break;
			case McPetDef.McPetAction.Eat:
				this.Hunger += parameter;
				break;
			// Clears sickness, restores hygiene and removes dirt in one step. isSick and sickness
			// are written directly, so no Sickness event comes from those two.
			case McPetDef.McPetAction.Vaccine:
				if (this.IsSick)
				{
					this.isSick = false;
					this.sickness = 0;
					this.Hygiene = 100;
					this.IsDirty = false;
					if (OnDirty != null)
					{
						OnDirty(false);
					}
				}
				else
				{
					result = false;
				}
				break;
			case McPetDef.McPetAction.Game:
				this.weight -= parameter;// 因為weight遊戲後會上升造成性能問題，已修 
				break;
		}

		if (this.playerData != null)
		{
			this.playerData.requireSync = true;
		}
		return result;
	}

	/// <summary>
	/// Advances the needs by checkTimeDuration minutes after multiplying it by growthScaler; a
	/// scaler of 1.5 turns 10 minutes into 15. Each pass takes a slice that ends early at the first
	/// moment hunger would reach sickHungerVaildation, hygiene dirtyHygeineVaildation, or sickness
	/// sickVaildation. Flags and events therefore change at that moment rather than after the whole
	/// span.
	/// </summary>
	public void CalculateGrowth(float checkTimeDuration)
	{
		checkTimeDuration *= growthScaler;
		while (checkTimeDuration > 0)
		{
				
			// The slice starts as the whole remainder and only shrinks. For hunger, the time to
			// the threshold comes from CalculateTimeRequired: with hunger 60, threshold 30, rate 5
			// and creativity equal to clskeMax (factor 1.5), that is 30 / 7.5 = 4 minutes. When
			// hunger is already at or below the threshold the time is not positive, and the slice
			// is left as it is.
			float finalGmDuration = checkTimeDuration;

			// 優化運算，一次計算多個tick
			if (hunger - CalculateDelta(checkTimeDuration, hungerReducePerMin, this.creativity, clskeMax) <= sickHungerVaildation)
			{
				// 飽足度低於餓食檢查值時，一次計算多個tick
				float time = CalculateTimeRequired(hunger - sickHungerVaildation, hungerReducePerMin, this.creativity/2 + clskeMax , clskeMax);
				if (time > 0)
				{
					finalGmDuration = Mathf.Min(finalGmDuration, time);
				}
			}
			// Hygiene falls faster with each poo still in playerData.Poo. For example, a scale of
			// 0.5 with 2 poos gives 1 + 0.5 * 2, doubling the base rate.
			float RealHygieneReducePerMin = (float)(hygieneReducePerMin * (1 + (pooReduceHygieneScale * this.playerData.Poo.Count)));
			if (hygiene - CalculateDelta(checkTimeDuration, 
				RealHygieneReducePerMin, kindness, -clskeMax) <= dirtyHygeineVaildation)
			{
				// 衛生度低於髒污檢查值時，一次計算多個tick
				float time = CalculateTimeRequired(hygiene - dirtyHygeineVaildation, RealHygieneReducePerMin, 
					clskeMax - this.kindness/2,clskeMax);
				if (time > 0)
				{
					finalGmDuration = Mathf.Min(finalGmDuration, time);
				}
			}
			// Sickness only accrues while hygiene or hunger is at its sick threshold, so its slice
			// limit is only computed then.
			if (hygiene <= sickHygeineVaildation || hunger <= sickHungerVaildation)
			{
				if (sickness + CalculateDelta(checkTimeDuration, sicknessAddPerMin, endurance, clskeMax) >= sickVaildation)
				{
					// 髒污檢查值 + 飽足度檢查值低於患病檢查值，自加時，一次計算多個tick
					float time = CalculateTimeRequired(sickVaildation - sickness, sicknessAddPerMin, 
						clskeMax - this.endurance/2, clskeMax);
					if (time > 0)
					{
						finalGmDuration = Mathf.Min(finalGmDuration, time);
					}
				}
			}


			// The poo countdown runs only while the pet is awake and hunger is at least
			// pooHungerTheshold.
			if (hunger >= pooHungerTheshold && !isSleep)
			{
				// 上廁所邏輯
				pooTime -= finalGmDuration;
			}

			// One long slice can pass several trigger periods. Each period adds pooTriggerTime
			// back and makes one roll with probability hunger / 100, so hunger 80 gives 80%. Rolls
			// with no OnPoo subscriber are counted in unhandledPooEvents. The bool passed to OnPoo
			// is true when a threshold cut the slice short.
			while (pooTime < 0)
			{

				pooTime += pooTriggerTime;
				if (UnityEngine.Random.value < Mathf.InverseLerp(0, 100, hunger))
				{		
					// NOTE: we cannot call 星海動畫 here.
					if (this.OnPoo != null)
					{
						this.OnPoo(finalGmDuration != checkTimeDuration);
					}
					else
					{
						this.unhandledPooEvents += 1;
					}
				}
				
			}

			// 飽足度
			this.Hunger -= CalculateDelta(finalGmDuration, hungerReducePerMin, this.creativity/2 + clskeMax , clskeMax);
			// As with hunger on the line above, higher sociability speeds fun loss, up to 1.5x at
			// clskeMax. Higher kindness slows hygiene loss, down to 0.5x.
			this.Fun -= CalculateDelta(finalGmDuration, this.funReducePerMin, this.sociability/2 + clskeMax, clskeMax);
			this.Hygiene -= CalculateDelta(finalGmDuration, RealHygieneReducePerMin, clskeMax - this.kindness / 2, clskeMax);

			// 精神
			EnergySleepCycleCalculation(finalGmDuration);

			// 生病
			if (hygiene <= sickHygeineVaildation || hunger <= sickHungerVaildation)
			{
				// Higher endurance slows sickness growth, down to half at clskeMax.
				this.Sickness += CalculateDelta(finalGmDuration, sicknessAddPerMin, clskeMax - this.endurance / 2, clskeMax);
			}

			// 髒污
			if (hygiene <= dirtyHygeineVaildation)
			{
				// Every slice spent at or below the dirty threshold sets IsDirty, fires
				// OnDirty(true) and requests sync again, not only the first one.
				IsDirty = true;
				if (this.OnDirty != null)
				{
					this.OnDirty(true);
				}
				if (this.playerData != null)
				{
					this.playerData.requireSync = true;
				}
			}

			// Reaching sickVaildation latches isSick, which only the Vaccine action clears. While
			// it is set, Death grows by deathAddPerMin per minute, and EnergySleepCycleCalculation
			// triples energy loss.
			if (sickness >= sickVaildation)
			{
				this.isSick = true;
				if (this.OnSick != null)
				{
					this.OnSick(this);
				}
				if (this.playerData != null)
				{
					this.playerData.requireSync = true;
				}
			}
			if (this.isSick)
			{
				this.Death += deathAddPerMin * finalGmDuration;
			}
			// Completes an exercise whose end time has passed inside the simulation, checked once
			// per slice.
			CheckEndExercise();
			checkTimeDuration -= finalGmDuration;
		}
	}

	/// <summary>
	/// Completes the exercise once it has a positive id and its end timestamp is not in the future.
	/// It records achievements, quest progress and analytics, applies the facility through
	/// UseFacility and lowers weight. Setting ExerciseId to 0 then fires OnExerciseDone. The guard
	/// stops recursion through the EndExerciseTime getter, which calls this method, for example
	/// when a listener reads it during completion.
	/// </summary>
	private void CheckEndExercise()
	{
		//防SETTER叫一就再打開一次導致無限loop
		if (isCheckingEndExercise) return;

		isCheckingEndExercise = true;
		if (this.exerciseId > 0 && this.exerciseEndTime <= DateTimeHelper.ToUnixTimeFloat(DateTime.UtcNow))
		{
			// --- achievement type = 3, count facility times. *in Achievement use type = 1 ---- //
			Facility fd = StaticDataManager.Instance.getFacilityData(ExerciseId);
			AchievementController.Instance.DoAcheivement((int)AchievementController.AchievementCatagory.kAchCatagoryFacility, 0, exerciseId, 1f);
			AchievementController.Instance.DoAcheivement((int)AchievementController.AchievementCatagory.kAchCatagoryGYM, 0, fd.ID, fd.Time);
			QuestManager.Instance.checkQuestCondition(6, this.UID, fd.ID);

			// --- analysis for facility ---- //
			AnalyticsManager.LogAC("PLAYER_USE_FACILITY", fd.ID.ToString());
			AnalyticsManager.Log("PLAYER_USE_FACILITY", fd.ID.ToString());

			this.UseFacility(StaticDataManager.Instance.getFacilityData(ExerciseId));

			//Donku體重
			CalculateCaloriesAffectWeight(fd.Time);
			this.ExerciseId = 0;

			this.exerciseInstanceId = -1;

			if (this.playerData != null)
			{
				this.playerData.requireSync = true;
			}

			if (endExerciseScheduler > 0)
			{
				McScheduler.Instance.RemoveHandler(endExerciseScheduler);
				endExerciseScheduler = -1;
			}
        
			TriggerUpdateEvent(McPetDef.UpdatedProperty.ExerciseTime);
		}
		isCheckingEndExercise = false;
	}

	/// <summary>
	/// Burns a fixed 1500 kcal per hour and converts 1500 kcal to one unit of weight, so weight
	/// drops by duration / 60. A 30-minute facility gives 750 kcal and 0.5 less weight, floored at
	/// 1 by the Weight setter.
	/// </summary>
	private void CalculateCaloriesAffectWeight(float duration)
	{
		const float METs = 1500f;//kcal/hr
		float durationInHour = duration / 60f;
		float kcal = METs * durationInHour;
		Weight -= kcal / 1500f; 
		Debug.Log("new weight "+weight);
		
	}

	/// <summary>
	/// 調整activity時間和立即與時間watcher同步
	/// </summary>
	/// <returns>The exercuse time.</returns>
	/// <param name="time">Time.</param>
	public bool ReduceExercuseTime(float time)
	{
		// Returns false unless both a timestamp and an exercise id are set. The compound
		// assignment below reads the remaining minutes, which may already finish the exercise, and
		// writes them back reduced, which reschedules the timeout. CheckEndExercise then completes
		// at once if the end is now past. Example: 10 minutes left, reduced by 15, stores -5,
		// schedules nothing and completes immediately.
		if (this.exerciseEndTime <= 0 || this.exerciseId <= 0)
		{
			return false;
		}
		
		//討厭太長,改一口氣計算
		EndExerciseTime -= time;
		CheckEndExercise();

		if (playerData != null)
		{
			playerData.TriggerUpdate();
		}

		return true;
	}

	/// <summary>
	/// the amount of delta
	/// </summary>
	/// <param name="time">Time.</param>
	/// <param name="pMin">P minute.</param>
	/// <param name="value">Value.</param>
	/// <param name="valueMax">Value max.</param>
	private static float CalculateDelta(float time, float pMin, float value, float valueMax)
	{
		// Amount changed over time minutes: the per-minute rate pMin scaled by value / valueMax.
		// For pMin 5, value 150, valueMax 100 and time 10, that is 5 * 1.5 * 10 = 75.
		return pMin * value / valueMax * time;
	}

	/// <summary>
	///  the amount of time for the delta
	/// </summary>
	/// <param name="boundary">Boundary.</param>
	/// <param name="pMin">P minute.</param>
	/// <param name="value">Value.</param>
	/// <param name="valueMax">Value max.</param>
	private static float CalculateTimeRequired(float boundary, float pMin, float value, float valueMax)
	{
		// Inverse of CalculateDelta: the minutes for the amount boundary to be used up at the
		// scaled rate, e.g. 30 / (5 * 1.5) = 4. A boundary of zero or below gives a time that is
		// not positive, and CalculateGrowth ignores it.
		return boundary / (pMin * value / valueMax);
	}

	/// <summary>
	/// Exercising or standing in front of the player drains energy (three times faster when sick,
	/// slowed by leadership) and forces the pet awake. Otherwise energy follows a repeating cycle.
	/// During an awake phase of sleepToAwakeMinute, energy falls from 100 to sleepEnergyVaildation.
	/// During a sleep phase of awakeToSleepMinute it recovers, faster with more leadership. The
	/// current energy and sleep flag locate the pet in that cycle, and the elapsed minutes move it
	/// forward with wrap-around. Energy, wakeUpTime and sleep state are then recomputed from the
	/// new position.
	/// </summary>
	private void EnergySleepCycleCalculation(float deltaMinutes)
	{
		if (this.exerciseId > 0 || this.isInFrontOfPlayer)
		{
			// 運動
			this.energy -= CalculateDelta(deltaMinutes,
				energyReducePerMin * (isSick ? 3 : 1), clskeMax - leadership / 2, clskeMax);
			wakeUpTime = 0;
			isSleep = false;
			return;
		}

		float sleepToAwakeMinute = CalculateTimeRequired(100 - sleepEnergyVaildation,
			energyReducePerMin * (isSick ? 3 : 1), clskeMax - leadership / 2, clskeMax);
		
		float awakeToSleepMinute = CalculateTimeRequired(100 - sleepEnergyVaildation,
			energyRecoverPerMin, clskeMax + leadership / 2, clskeMax);
		
		float roundTime = sleepToAwakeMinute + awakeToSleepMinute;
		// Example: an awake phase of 60 and a sleep phase of 40 give a round of 100. An awake pet
		// with energy halfway down sits at 30, and 80 elapsed minutes give 110, which wraps to 10,
		// so it is awake. Landing on 75 instead would mean asleep with wakeUpTime 25.
		float time = isSleep ? 
			Helper.ReMapLerp(energy, sleepEnergyVaildation, 100f, sleepToAwakeMinute, roundTime)
			: Helper.ReMapLerp(energy, sleepEnergyVaildation, 100f, sleepToAwakeMinute, 0);
        
		// calc roundTime = roundTime
		time = Mathf.Repeat(time + deltaMinutes, roundTime);
		
		// sleep when time < sleep time
		bool newState = time >= sleepToAwakeMinute;
		// calc wake up time if need
		if (newState)
		{
			wakeUpTime = roundTime - time;
			energy = Helper.ReMapLerp(time, sleepToAwakeMinute, roundTime, sleepEnergyVaildation, 100f);
		}
		else
		{
			wakeUpTime = 0;
			energy = Helper.ReMapLerp(time, 0, sleepToAwakeMinute, 100f, sleepEnergyVaildation);
		}
		
		// OnSleep or OnAwake fires only when the state changes, not on every slice.
		if (newState != isSleep)
		{
			isSleep = newState;
			if (newState)
			{
				if (this.OnSleep != null)
				{
					this.OnSleep(this);
				}
			}
			else
			{
				if (this.OnAwake != null)
				{
					this.OnAwake(this);
				}
			}
		}
	}

	/// <summary>
	/// Runs Evolution in test mode, which neither records history nor changes growthState or PID.
	/// </summary>
	public bool CanEvolution
	{
		get
		{
			return Evolution(true);
		}
	}

	/// <summary>
	/// Evolution may change _pid through the PID setter, so the old code is captured first and
	/// OnEvolution receives both the old and the new code.
	/// </summary>
	public void EvoluteIfAvailable()
	{
		var oldPID = this._pid;

		if (Evolution(false) && OnEvolution != null)
		{
			OnEvolution.Invoke(oldPID, this._pid);
		}
	}

    /// <summary>
    /// An exception from any listener is logged and swallowed, so the setter or simulation step
    /// that raised the event carries on. A throw from OnUpdate also skips the PlayerData
    /// notification and the emoji refresh for that call.
    /// </summary>
    public void TriggerUpdateEvent(McPetDef.UpdatedProperty updatedProperty, Dictionary<string, object> data = null)
	{
		try
		{
			if (OnUpdate != null) OnUpdate.Invoke(updatedProperty, data);
			if (playerData != null)
			{
				playerData.TriggerPetUpdate(this, updatedProperty, data);
				TriggerEmotionDisplay();
			}
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}

	/// <summary>
	/// Picks one emoji by priority: milk, then angry, upset, happy, else normal. Nothing is sent
	/// while the pet sleeps or when no one listens.
	/// </summary>
	public void TriggerEmotionDisplay()
	{
		if (OnEmojiChanged != null)
		{
			if (!IsSleeped)
			{
				if (IsFeedMilk)
				{
					OnEmojiChanged(McPetDef.DonkuEmojiFlag.kEmoji_DrinkMilk);
				}
				else if (IsAngry)
				{
					OnEmojiChanged(McPetDef.DonkuEmojiFlag.kEmoji_annoy);
				}
				else if (IsUpset)
				{
					OnEmojiChanged(McPetDef.DonkuEmojiFlag.kEmoji_sad);
				}
				else if (IsHappy)
				{
					OnEmojiChanged(McPetDef.DonkuEmojiFlag.kEmoji_Blink);
				}
				else
				{
					OnEmojiChanged(McPetDef.DonkuEmojiFlag.kEmoji_normal);
				}
			}
		}
	}

	/// <summary>
	/// if true then grow up
	/// </summary>
	/// <param name="testOnly"></param>
	/// <returns></returns>
	private bool Evolution(bool testOnly = false)
	{
		// A real run first records the current PID in the current stage's history slot. Adult
		// never evolves. The unknown stage evolves when temperature is above 95, moving the code
		// up one band, e.g. 150 to 250, which the PID setter turns into Baby. Other stages ask
		// DonkuEvolController for a target code from the personality attributes and evolve only
		// when one exists and Level has reached evolutionLevel. growthState then steps to the next
		// value, and assigning PID re-derives the stage and fills its history slot.
		if (!testOnly)
		{
			EvolutionHistory[(int)this.growthState] = this.PID;
		}

		switch (this.growthState)
		{
			case McPetDef.McPetGrowthState.Adult:
				return false;
			case McPetDef.McPetGrowthState.unknown:
				if (this.temperature > 95f)
				{
					if (!testOnly)
						this.growthState = McPetDef.McPetGrowthState.Baby;
					if (this.PID.Between(100, 200))
					{
						if (testOnly)
							return true;
						this.PID += 100;
						return true;
					}
				}
				return false;
		}

		var currentGA = new DonkuEvolController.CurrentGrowthAttribute()
		{
			creative = this.creativity,
			sociability = this.sociability,
			kindness = this.kindness,
			endurance = this.endurance,
			leadership = this.leadership
		};

		var needGrowth = evolutionLevel;

		int toBeEvolCode = DonkuEvolController.Instance.checkEvol(this.growthState, currentGA, this._pid);

		if (toBeEvolCode == -1)
		{
			return false;
		}

		// 確保已達最大growth (100%) 才做進化
		if (this.Level >= needGrowth && toBeEvolCode != -1)
		{
			if (testOnly)
				return true;

			// v1.7.1 make sure McPetGrowthState order had not been changed.
			this.growthState = this.growthState + 1;

			switch (this.growthState)
			{
				case McPetDef.McPetGrowthState.Baby:
				case McPetDef.McPetGrowthState.Teen:
				case McPetDef.McPetGrowthState.Adult:
				{
					Debug.Log("tobeEvolCode" + toBeEvolCode);
					this.PID = toBeEvolCode;
					return true;
				}
			}
		}
		return false;
	}

	public bool IsFeedMilk
	{
		get
		{
			return isFeedMilk;
		}
		set
		{
			isFeedMilk = value;
			TriggerUpdateEvent(McPetDef.UpdatedProperty.Hungry);
		}
	}

	public bool IsAngry
	{
		get
		{
            return this.fun < minDonkuAngry;
		}
	}

	/// <summary>
	/// Sickness or dirt rules out happy whatever the fun value.
	/// </summary>
	public bool IsHappy
	{
		get
		{
			return this.fun > happyMin && !this.IsSick && !this.IsDirty;
		}
	}

	/// <summary>
	/// &amp;&amp; binds before ||, so this reads as (fun strictly between the angry and upset
	/// limits) or dirty; a dirty pet counts as upset whatever its fun.
	/// </summary>
	public bool IsUpset
	{
		get
		{
			return this.fun > minDonkuAngry && this.fun < upsetMin || this.IsDirty;
		}
	}

	public bool IsSick
	{
		get
		{
            
			return this.isSick;
		}
	}

	/// <summary>
	/// Compares energy with the sleep threshold only; it does not look at isSleep.
	/// </summary>
	public bool IsSleepy
	{
		get
		{
			return this.energy < sleepEnergyVaildation;
		}
	}

	[Obsolete("Please use XP instead.")]
	public float Growth
	{
		// The setter truncates to int and writes xp directly, bypassing the XP setter's cap, event
		// and level-up handling.
		get { return xp; }
		set { xp = (int)value; }
	}

	/// <summary>
	/// Caps xp at the experience for evolutionLevel, so a pet cannot level past its stage's growth
	/// target until it evolves. Rewards, the showLvUpPetUID entry and OnLevelUp happen only after
	/// IsInitialized is set, so earlier assignments grant nothing. Example: going from level 3 to
	/// level 5 gives levelDelta 2 and rewards for levels 4 and 5.
	/// </summary>
	public int XP
	{
		get { return xp; }
		set
		{
			StaticDataManager sdm = StaticDataManager.Instance;

			var oldXp = xp;
			xp = Math.Min(sdm.GetExperience((int)evolutionLevel), value);
			TriggerUpdateEvent(McPetDef.UpdatedProperty.XP);

			if (sdm.GetLevel(oldXp) < sdm.GetLevel(xp) && isInitialized)
			{
				var level = sdm.GetLevel(oldXp);
				var levelDelta = sdm.GetLevel(xp) - level;

				PlayerDataManager.Instance.PlayerData.showLvUpPetUID.Add(UID, new int[] { level, levelDelta });

				for (var i = 0; i < levelDelta; i++)
				{
					var reward = StaticDataManager.Instance.GetLvUpRewardData(level + 1 + i);
					PlayerInventory.Instance.AddItem(reward.ItemId, reward.Count);
				}

				if (OnLevelUp != null)
				{
					OnLevelUp(this);
				}
			}
		}
	}

	public int Level
	{
		get { return StaticDataManager.Instance.GetLevel(xp); }
	}

	/// <summary>
	/// One-way latch: once true it cannot be set back to false.
	/// </summary>
	public bool IsInitialized
	{
		get { return isInitialized; }
		set
		{
			if (!isInitialized) isInitialized = value;
		}
	}

	// 溫度
	private float temperature = GDSetting.datas["DONKU_EGG_TEMPERATURE"]; 

	/// <summary>
	/// Clamped to 0..100. Evolution moves an unknown-stage pet on only above 95, and each Pet
	/// action on a Baby adds 0.05.
	/// </summary>
	public float Temperature
	{
		get { return temperature; }
		set { temperature = Mathf.Clamp(value, 0, 100); }
	}

	// 飽足度
	private float hunger = GDSetting.datas["DONKU_INITAL_HUNGER"]; 

	/// <summary>
	/// Clamped to 0..100, the same ceiling that CalculateXpMultiByHunger measures overflow against.
	/// </summary>
	public float Hunger
	{
		get
		{
			return hunger;
		}
		set
		{
			hunger = Mathf.Clamp(value, 0, 100);
			TriggerUpdateEvent(McPetDef.UpdatedProperty.Sickness);
		}
	}

	// 開心度
	private float fun = GDSetting.datas["DONKU_INITAL_FUN"]; 

	public float Fun
	{
		get { return fun; }
		set {  fun = Mathf.Clamp(value, 0, 100);
			TriggerUpdateEvent(McPetDef.UpdatedProperty.Fun); }
	}

	// 精神
	private float energy = GDSetting.datas["DONKU_INITAL_ENERGY"]; 

	public float Energy
	{
		get { return energy; }
		set { energy = Mathf.Clamp(value, 0, 100);
			TriggerUpdateEvent(McPetDef.UpdatedProperty.Energy); }
	}

	// 衛生度
	private float hygiene = GDSetting.datas["DONKU_INITAL_HYGIENE"];

	public float Hygiene
	{
		get { return hygiene; }
		set
		{
			hygiene = Mathf.Clamp(value, 0, 100);
			TriggerUpdateEvent(McPetDef.UpdatedProperty.Hygiene);
		}
	}

	/// <summary>
	/// 單位: cm
	/// </summary>
	/// <value>The height.</value>
	public float Height
	{
		// Height and Weight never drop below 1, and both raise the Obesity update because Obesity
		// is derived from them.
		get { return height; }
		set
		{
			height = Mathf.Max(1, value);
			TriggerUpdateEvent(McPetDef.UpdatedProperty.Obesity);
		}
	}

	/// <summary>
	/// 單位: 公斤
	/// </summary>
	/// <value>The weight.</value>
	public float Weight
	{
		get { return weight; }
		set
		{
			weight = Mathf.Max(1, value);
			TriggerUpdateEvent(McPetDef.UpdatedProperty.Obesity);
		}
	}

	public float PooTime
	{
		get { return pooTime; }
		set { pooTime = value; }
	}

	/// <summary>
	/// Maps the BMI from Utils.calculateBMI across the range 10..50 onto 0..1; a BMI of 30 gives
	/// 0.5.
	/// </summary>
	public float Obesity
	{
		get { return Helper.ReMapLerp(Utils.calculateBMI(weight, height), 10, 50, 0f, 1f); }
	}

	public float Sickness
	{
		get { return sickness; }
		set
		{
			sickness = Mathf.Clamp(value, 0, 100);
			TriggerUpdateEvent(McPetDef.UpdatedProperty.Sickness);
		}
	}

	private float death = GDSetting.datas["DONKU_INITAL_DEATH"];

	/// <summary>
	/// Clamped to 0..100; CalculateGrowth adds to it each slice while the pet is sick.
	/// </summary>
	public float Death
	{
		get
		{
			return death;
		}
		set
		{
			death = Mathf.Clamp(value, 0, 100);
		}
	}

	private float creativity = GDSetting.datas["DONKU_INITAL_OPENNESS"];

	/// <summary>
	/// The five personality setters clamp to the current stage's clskeMax. In the unknown stage
	/// that limit is 0, so any new value becomes 0.
	/// </summary>
	public float Creativity
	{
		get
		{
			return creativity;
		}
		set
		{
			creativity = Mathf.Clamp(value, 0, clskeMax);
		}
	}

	private float leadership = GDSetting.datas["DONKU_INITAL_CONSCIENTIOUSNESS"];

	public float Leadership
	{
		get
		{
			return leadership;
		}
		set
		{
			leadership = Mathf.Clamp(value, 0, clskeMax);
		}
	}

	private float sociability = GDSetting.datas["DONKU_INITAL_EXTRAVERSION"];

	public float Sociability
	{
		get
		{
			return sociability;
		}
		set
		{
			sociability = Mathf.Clamp(value, 0, clskeMax);
		}
	}

	private float kindness = GDSetting.datas["DONKU_INITAL_AGREEABLENESS"];

	public float Kindness
	{
		get
		{
			return kindness;
		}
		set
		{
			kindness = Mathf.Clamp(value, 0, clskeMax);
		}
	}

	private float endurance = GDSetting.datas["DONKU_INITAL_NEUROTICISM"];

	public float Endurance
	{
		get
		{
			return endurance;
		}
		set
		{
			endurance = Mathf.Clamp(value, 0, clskeMax);
		}
	}

	private int unhandledPooEvents = 0;
	/// <summary>
	/// Counts poo rolls that found no OnPoo subscriber; ResetUnhandledPooEventsCounter sets it back
	/// to zero.
	/// </summary>
	public int UnhandledPooEvents
	{
		get
		{
			return unhandledPooEvents;
		}
	}

	public void ResetUnhandledPooEventsCounter()
	{
		unhandledPooEvents = 0;
	}

	public McPetData McPetStaticData
	{
		get
		{
			return StaticDataManager.Instance.getPetModelTexture(_pid);
		}
	}

	private static void EnsureRange(ref float value, float min, float max)
	{
		value = Mathf.Clamp(value, min, max);
	}

	public override string ToString()
	{
		return this.IdString;
	}

	/// <summary>
	/// The owner's UUID followed by the uid in at least two uppercase hex digits, so uid 26 appends
	/// "1A"; needs playerData.
	/// </summary>
	public string IdString
	{
		get
		{
			return string.Format("{0}{1:X2}",
				this.playerData.UUID,
				this._uid);
		}
	}

	/// <summary>
	/// The result becomes CalcAttribute's bonus: 1.5 for a favourite item, 0 for a hated one,
	/// otherwise 1. It is also 1 when mcPetData is null.
	/// </summary>
	public float HasBonus(int itemid)
	{
		if (mcPetData != null)
		{
			if (mcPetData.isFavouriteItem(itemid))
			{
				return 1.5f;
			}
			else if (mcPetData.isBadItem(itemid))
			{
				return 0f;
			}
		}
		return 1.0f;
	}

	/// <summary>
	/// Swaps this active pet into the archived pet's storage slot and makes that pet active; it
	/// fails unless this pet is active and the other is not. The slot array from FindPetSlot is
	/// edited in place, replacing the other uid with this one. If this pet was selected, selection
	/// moves to the newly active pet.
	/// </summary>
	public bool Exchange(McPet pet)
	{
		if (!this.isActive || pet.isActive) return false;

		pet.isActive = true;
		this.isActive = false;
		var arr = this.playerData.FindPetSlot(pet._uid);
		arr[Array.IndexOf(arr, pet._uid)] = this._uid;
		if (playerData.CurrentPet == this) playerData.CurrentPetID = pet.UID;

		this.playerData.requireSync = true;
		return true;
	}

	/// <summary>
	/// Stores this active pet in the first empty slot, marked by 0, searching the room's slot
	/// groups in GetRoomOrder order. If it was the current pet, selection moves to the first entry
	/// of ActivePetList. Returns false when the pet is inactive, the room has no slot groups or
	/// every slot is taken.
	/// </summary>
	public bool Archive(int roomId)
	{
		if (!this.isActive)
		{
			Debug.Log("Not Active");
			return false;
		}

		VIPRoomData vip = this.playerData.VIP;
		var orders = vip.GetRoomOrder(roomId);
		if (orders.Length == 0)
		{
			Debug.Log("No Slots");
			return false;
		}
		foreach (var order in orders)
		{
			var slots = vip[order];
			for (var i = 0; i < slots.Length; ++i)
			{
				if (slots[i] == 0)
				{
					slots[i] = this._uid;

					isActive = false;
					if (playerData.CurrentPet == this)
					{
						playerData.CurrentPetID = playerData.ActivePetList.FirstOrDefault();
					}
					this.playerData.requireSync = true;
					return true;
				}
			}
		}

		Debug.Log("No Free Slots");
		return false;
	}

	/// <summary>
	/// Brings a stored pet back only when the owner has a free active slot. Its storage slot is set
	/// to 0 to mark it empty, and it becomes the current pet.
	/// </summary>
	public bool Unarchive()
	{
		if (this.isActive)
		{
			Debug.Log("Already Active");
			return false;
		}

		bool hasFreeActiveSlots = this.playerData.HasFreeActiveSlots();
		if (!hasFreeActiveSlots)
		{
			Debug.Log("No Free Active Slots");
			return false;
		}

		this.isActive = true;
		var arr = this.playerData.FindPetSlot(this._uid);
		arr[Array.IndexOf(arr, this._uid)] = 0;
		playerData.CurrentPetID = _uid;

		this.playerData.requireSync = true;
		return true;
	}
}
