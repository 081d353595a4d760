/*
 * On each schedule update, plays the particle system about 70% of the time, tinted with the color
 * of a randomly chosen owned fragment.
 */
using UnityEngine;
using System.Collections.Generic;

public class CrystalUnlockHandler : IgnoreDonkuFacilityHandler
{
	[SerializeField] ParticleSystem particleSys;
	Color[] col = new Color[] {new Color(1,0.3f,0.3f), new Color(1,0.6f,0.3f), new Color(1,1,0.3f),
	                           new Color(0.3f,1,0.3f), new Color(0.3f,0.3f,1), new Color(0.3f,0.3f,1),
	                           new Color(1,0.3f,1)};

	List<int> temp = new List<int> ();
	void Start()
	{
		PlayerDataManager.Instance.PlayerData.OnScheduleUpdated += RandomEim;

		Init ();
	}

	void Init ()
	{
		// Index i maps to fragment id i + 105 and to col[i]. The list is built once, at Start.
		for (int i = 0; i < 7; i++) {
			if (PlayerDataManager.Instance.PlayerData.GetFragmentCount (i + 105) > 0)
				temp.Add (i);
		}
	}

	void RandomEim ()
	{
		if (particleSys == null)
			return;

		if (Random.value > 0.7f)
			return;

		if (temp.Count == 0)
			return;

		particleSys.startColor = col [temp[Random.Range(0, temp.Count)]];
		particleSys.Play ();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		PlayerDataManager.Instance.PlayerData.OnScheduleUpdated -= RandomEim;
	}
}
