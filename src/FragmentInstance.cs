/*
 * Makes a collider-bearing object tappable. Init registers its collider with the raycast camera,
 * and the first touch phase then asks the scene to collect the stored fragment point. OnDestroy
 * unregisters the collider again. Awake caches the collider, so Init must run after Awake.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class FragmentInstance : MonoBehaviour 
{
	private Collider collider;
	private RaycastColliderCamera raycastCamera;
	private FragmentScene fragmentScene;
	private FragmentPointData pointData;
	private bool isExtraItem;

	void Awake()
	{
		collider = GetComponent<Collider>();
	}

	void OnDestroy()
	{
		if (raycastCamera)
		{
			raycastCamera.UnregisterTarget(collider);
		}
	}

	public void Init(RaycastColliderCamera raycastCamera, FragmentScene fragmentScene, FragmentPointData pointData, bool isExtraItem)
	{
		this.raycastCamera = raycastCamera;
		this.fragmentScene = fragmentScene;
		this.pointData = pointData;
		this.isExtraItem = isExtraItem;

		raycastCamera.RegisterTarget(collider, HitCallback);
	}

	private TouchHandledState HitCallback(RaycastHit hit, int touchId, TouchState touchState)
	{
		// Touches while inactive, and any phase other than StartTouch, are reported as Handled
		// without collecting. Only the collecting touch returns NonBlocked.
		if (!isActiveAndEnabled ||touchState != TouchState.StartTouch)
		{
			return TouchHandledState.Handled;
		}

		fragmentScene.CollectFragment(pointData, isExtraItem);

		return TouchHandledState.NonBlocked;
	}
}
