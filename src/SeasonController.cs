/*
 * Lazily created singleton that derives a season and a weather from the profile's creation date
 * and the current time. It recomputes both on a 15-minute interval and raises OnSeasonChanged or
 * OnWeatherChanged only when a value changes. The season must be recomputed before the weather,
 * since calculateWeather reads currentSeasons.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

public class SeasonController
{
	private Seasons currentSeasons;

	private Weathers currentWeathers;

	private DateTime referneceDateTime;

	private static SeasonController instance;
	
	private int timerID = -1;
	
	public event Action<Seasons> OnSeasonChanged;

	public event Action<Weathers> OnWeatherChanged;
	
	private SeasonController(DateTime date)
	{
		if(date.Kind == DateTimeKind.Utc)
		{
			date = date.ToLocalTime();
		}
		
		referneceDateTime = date;
		var time = TimeSpanAccurate.FromMinute(15);
		McScheduler.Instance.ResumeInterval(DateTime.UtcNow - time, time, pushSeasonchanged, McScheduler.ScheduleFlags.DoNotQueue);
		// Runs before Instance returns, so no handler can be attached yet and the first values
		// raise no visible event; listeners read season and weather directly.
		pushSeasonchanged();
	}

	~SeasonController()
	{
		if(timerID != -1)
			McScheduler.Instance.RemoveHandler(timerID);
	}

	public static SeasonController Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new SeasonController(PlayerDataManager.Instance.PlayerProfile.CreateDate);
			}
			
			return instance;
		}
	}
	
	public Seasons season
	{
		get
		{
			return currentSeasons;
		}
	}

	public Weathers weather
	{
		get
		{
			return currentWeathers;
		}
	}
	
	private void pushSeasonchanged()
	{
		var date = DateTime.Now;
		setSeason(calculateSeason(date));
		setWeather(calculateWeather(date));
	}
	
	private Seasons calculateSeason(DateTime date)
	{
		if(date.Kind == DateTimeKind.Utc)
		{
			date = date.ToLocalTime();
		}

		// Each season lasts 5 days in a 20-day cycle: 12 days after the reference date gives 12 /
		// 5 = 2, 2 % 4 = 2, plus 1 = 3.
		return (Seasons)(Mathf.FloorToInt(((date.Date - referneceDateTime.Date).ToAccurateDayF())) / 5 % 4 + 1);
	}

	private Weathers calculateWeather(DateTime date)
	{
		var x = referneceDateTime.Ticks / 8.64e+11f; // day unit
		// x depends only on the reference date, so the sample moves through the noise only as the
		// elapsed minutes grow; the per-season thresholds below set how often each weather wins.
		var y = Mathf.PerlinNoise((float)x,(DateTime.Now - referneceDateTime).ToAccurateMinuteF());

		switch (currentSeasons)
		{
			case Seasons.Spring:
				return y > 0.15f ? Weathers.Sunny : Weathers.Rainny;
			case Seasons.Summer:
				return y > 0.35f ? Weathers.Sunny : Weathers.Rainny;
			case Seasons.Autumn:
				return y > 0.8f ? Weathers.Sunny : Weathers.Cloudy;
			case Seasons.Winter:
				return y > 0.8f ? Weathers.Sunny : Weathers.Snowy;
			default:
				return Weathers.unknown;
		}
	}

	private void setSeason(Seasons value)
	{
		if (value != currentSeasons)
		{
			currentSeasons = value;	
			
			if (OnSeasonChanged != null)
			{
				OnSeasonChanged(currentSeasons);
			}
		}
	}

	private void setWeather(Weathers value)
	{
		if (value != currentWeathers)
		{
			currentWeathers = value;	
			
			if (OnWeatherChanged != null)
			{
				OnWeatherChanged(currentWeathers);
			}
		}
	}
	
	/// <summary>
	/// The next interval tick recomputes the season from the date and may undo this.
	/// </summary>
	public void ForceChangeSeason(Seasons value)
	{
		setSeason(value);
	}
}
