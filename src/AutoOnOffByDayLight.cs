using UnityEngine;

public class AutoOnOffByDayLight : MonoBehaviour
{
	/// <summary>
	/// Starts false, so Start turns every light off until an Update sees night.
	/// </summary>
	bool _on;

	[SerializeField] Light[] lights;

	// Start is called before the first frame update
	void Start()
	{
		for(int i=0;i<lights.Length;++i) {
			lights[i].enabled = _on;
		}
	}

	void SwitchOnOff(bool on)
	{
		if(_on == on) {
			return;
		}

		_on = on;
		for (int i = 0; i < lights.Length; ++i) {
			lights[i].enabled = on;
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (DayNightCycle.IsNight()) {
			SwitchOnOff(true);
		} else {
			SwitchOnOff(false);
		}
	}
}
