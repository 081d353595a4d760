/*
 * Tracks one pet's quest cooldown. Start stores the start time, length and pet id, and asks
 * McScheduler for a timer if none is pending. When the timer runs, Fire posts kQuestCoolDownEnd
 * with the pet id and removes the schedule, so it fires once. The finalizer removes a schedule
 * that is still pending.
 */
using System;
using UnityEngine;
using SytaLor.Notification;

namespace Donku.Quest.Controller
{
    public class QuestCoolDownHandler
    {
		float _duration = 0.0f;
		long _startTime = 0;
		int scheduleID = -1;
		int _petID = -1;
		
		public QuestCoolDownHandler()
		{
			
		}
		
		public QuestCoolDownHandler(long startTime, float duration)
		{
			_startTime = startTime;
			_duration = duration;
		}
		
		~QuestCoolDownHandler()
		{
			if(scheduleID != -1)
				McScheduler.Instance.RemoveHandler(scheduleID);
		}

		void Fire()
		{
			NotificationHelper.Instance.notice(NotificationDef.kQuestCoolDownEnd, _petID);
			// Removing the handler inside its own callback makes the repeating interval act as a
			// single shot; resetting scheduleID to -1 lets a later Start schedule again.
			McScheduler.Instance.RemoveHandler(scheduleID);
			scheduleID = -1;
		}

		public void Start(int petInstanceID, long startTime, float interval)
		{
			_startTime = startTime;
			_duration = interval;
			_petID = petInstanceID;
			
			// A timer that is already pending is kept, so a second Start only updates the stored
			// values and does not move the time when Fire runs.
			if(scheduleID == -1)
				scheduleID = McScheduler.Instance.SetInterval(TimeSpanAccurate.FromSecond(interval), () => Fire(), McScheduler.ScheduleFlags.None);
		}
		
		public float CoolDownDuration 
		{
			get
			{
				return _duration;
			}
		}
		
		public long CoolDownStartTime 
		{
			get
			{
				return _startTime;
			}
		}

		public bool IsVaild
		{
			get
			{
				// Elapsed seconds since _startTime (a Unix time) are compared with the global
				// MISSION_COOLDOWN_TIME setting, not with _duration. For example, if the start was
				// 300 s ago and the setting is 240, the result is true.
				return TimeSpanAccurate.ToAccurateSecondF (DateTime.UtcNow - DateTimeHelper.FromUnixTime (_startTime)) >= GDSetting.datas ["MISSION_COOLDOWN_TIME"];
			}
		}
    }
}
