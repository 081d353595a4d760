/*
 * Sets RainScript intensity from the season controller's weather: a random value in [minRange,
 * maxRange] when the weather matches the configured one, otherwise 0.
 */
using UnityEngine;
using DigitalRuby.RainMaker;

[RequireComponent(typeof(RainScript))]
class RainHandler : MonoBehaviour
{
	private RainScript rainScript;

	[SerializeField]
	private Weathers weather = Weathers.Rainny;
	[Range(0,1)]
	[SerializeField]
	private float minRange = 0.25f;
	[Range(0,1)]
	[SerializeField]
	private float maxRange = 0.5f;

	void Start()
	{
		rainScript = GetComponent<RainScript>();
		
		var season = SeasonController.Instance;
		season.OnWeatherChanged += WeatherChanged;
		// Applied once directly, since the controller may already hold a weather that no event
		// will announce.
		WeatherChanged(season.weather);
	}

	void OnDestroy()
	{
		SeasonController.Instance.OnWeatherChanged -= WeatherChanged;
	}

	private void WeatherChanged(Weathers w)
	{
		rainScript.RainIntensity = w == weather ? UnityEngine.Random.Range(minRange, maxRange) : 0f;
	}
}
