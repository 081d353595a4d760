/*
 * Registers this object's collider with a RaycastColliderCamera, by default the one on the main
 * camera, and answers hits with Blocked while the component is enabled. The collider is registered
 * on Awake, moved between cameras when RaycastCamera is set, and unregistered on destroy.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class RaycastBlocker : MonoBehaviour
{
    [SerializeField]
    RaycastColliderCamera raycastCamera;

    new Collider collider;

    public RaycastColliderCamera RaycastCamera
    {
        get
        {
            return raycastCamera;
        }

        set
        {
            UpdateRaycastCamera(value);
        }
    }

    #region MonoBehaviour functions
    private void Awake()
    {
        collider = GetComponent<Collider>();
        if (!raycastCamera)
        {
            raycastCamera = Camera.main.GetComponent<RaycastColliderCamera>();
        }

        UpdateRaycastCamera(raycastCamera);
    }

    private void OnDestroy()
    {
        if (raycastCamera)
        {
            raycastCamera.UnregisterTarget(collider);
        }
    }
    #endregion

    void UpdateRaycastCamera(RaycastColliderCamera raycastCamera)
    {
        // Unregisters from the previous camera first so the collider is never left on two cameras;
        // in Awake this re-registers it on the same camera.
        if (this.RaycastCamera)
        {
            this.RaycastCamera.UnregisterTarget(collider);
        }


        this.raycastCamera = raycastCamera;

        if (raycastCamera)
        {
            raycastCamera.RegisterTarget(collider, OnHitCallback, null, 0);
        }
    }

    TouchHandledState OnHitCallback(RaycastHit hit, int touchId, TouchState touchState)
    {
        // Reads the component's enabled flag, so disabling it reports NonBlocked without
        // unregistering the collider.
        return enabled ? TouchHandledState.Blocked : TouchHandledState.NonBlocked;
    }
}
