/*
 * Turns the object toward a camera every frame, defaulting to Camera.main, and can scale it with
 * distance so it keeps a steady on-screen size.
 */
using UnityEngine;

public class TransformFaceToCamera : MonoBehaviour
{
    [SerializeField]
    private Camera targetCamera;

    [System.NonSerialized]
    private Transform targetTransform;

    [System.NonSerialized]
    private Vector3 scale;

    [SerializeField]
    private float originalDistance;

    public Camera TargetCamera
    {
        get { return targetCamera; }
        set
        {
            if (targetCamera == value)
                return;

            targetCamera = value;

            UpdateCamera();
        }
    }

    private void UpdateCamera()
    {
        targetTransform = targetCamera.transform;
    }

    private void Awake()
    {
        if (!targetCamera)
            targetCamera = Camera.main;

        UpdateCamera();

        // The base scale is captured once, so while distance scaling is on, later manual scale
        // changes are overwritten.
        scale = transform.localScale;
    }

    private void Update()
    {
        if (!targetTransform)
            return;

        // Forward points from the camera toward the object, and the camera's up vector is shared
        // so the object stays upright in view.
        transform.rotation = Quaternion.LookRotation(
                transform.position - targetTransform.position,
                targetTransform.up);
        // Scale grows in proportion to distance: with originalDistance 10 and the camera 20 units
        // away, the scale is twice the Awake scale. A value of zero or less turns scaling off.
        if (originalDistance > 0)
        {
            transform.localScale =
                    scale * Vector3.Distance(
                        transform.position, targetTransform.position) / originalDistance;
        }
    }
}
