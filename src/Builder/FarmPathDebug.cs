/*
 * Creates two child marker transforms, From and To, and recomputes a FarmPathFinder path between
 * them whenever either one moves. It requires an AbstractBuilderManager on the same object.
 */
using UnityEngine;

namespace Builder
{
	[RequireComponent(typeof(AbstractBuilderManager))]
	public class FarmPathDebug : MonoBehaviour {
		Transform from;

		Transform to;

		AbstractBuilderManager farmManager;

		Vector3[] path;

		Vector3 _fp, _tp;

		// Use this for initialization
		void Start () {
			farmManager = GetComponent<AbstractBuilderManager> ();

			var go = new GameObject ("Farm Path Debug (From)");

			from = go.transform;
			from.SetParent (transform, true);

			go = new GameObject ("Farm Path Debug (To)");

			to = go.transform;
			to.SetParent (transform, true);
		}

		// Update is called once per frame
		void Update () {
			if (!farmManager) {
				return;
			}

			// Skips the search when neither marker has moved since the last one.
			if (from.position == _fp && to.position == _tp) {
				return;
			}

			path = FarmPathFinder.FindPath (farmManager, from.position, to.position);

			_fp = from.position;
			_tp = to.position;
		}
	}
}
