/*
 * Lets a touch drag a rigidbody across a plane facing the camera and throws the body on release.
 * Start registers with RaycastColliderCamera. OnHit claims a touch that begins on this collider
 * and records the starting state. OnDrag then moves the body for as long as that same touch id
 * stays active.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(Collider))]
public class PhysicsDragHandler : MonoBehaviour
{
    [SerializeField]
    private Camera raycaster;
    [SerializeField]
    private Vector3 rotationOffset;
    
    private Rigidbody rigidbody;
    private Collider collider;
    private bool isHitting, useGravity;
    /// <summary>
    /// Id of the touch holding the object; it is -2 until a touch is claimed.
    /// </summary>
    private int touchingId = -2;
    
    private Vector3
        delta,
        hitPoint,
        previousPoint,
        originalPosition;

    private void Awake()
    {
        if (!raycaster)
            raycaster = Camera.main;
        rigidbody = GetComponent<Rigidbody>();
        collider = GetComponent<Collider>();
    }

    private void Start()
    {
        RaycastColliderCamera.RegisterTarget(raycaster, collider, OnHit, OnDrag);
    }

    private TouchHandledState OnHit(RaycastHit hit, int touchId, TouchState touchState)
    {
        switch (touchState & TouchState.NormalStateMask)
        {
            case TouchState.StartTouch:
                // Only one touch may hold the object. Gravity is switched off for the drag and
                // restored on release.
                if (!isHitting)
                {
                    isHitting = true;
                    touchingId = touchId;
                    useGravity = rigidbody.useGravity;
                    rigidbody.useGravity = false;
                    delta = Vector3.zero;
                    previousPoint = hitPoint = hit.point;
                    originalPosition = transform.position;
                    return TouchHandledState.Handled;
                }
                break;
            case TouchState.Touching:
            case TouchState.EndTouch:
                if (isHitting && touchId == touchingId)
                    return TouchHandledState.Handled;
                break;
        }

        return TouchHandledState.NonBlocked;
    }

    private void OnDrag(Vector3 screenPoint, Ray ray, int touchId, TouchState touchState)
    {
        if (!isHitting || touchId != touchingId)
            return;
        
        switch (touchState)
        {
            case TouchState.Touching:
            {
                // The plane faces along the camera's forward axis and passes through the first hit
                // point, so the object keeps its depth from the camera while dragged.
                Vector3 normal = raycaster.transform.rotation * Vector3.forward;
                Plane plane = new Plane(normal, hitPoint);
                
                // When no intersection is reported, this frame leaves the body and delta
                // unchanged.
                if (!Helper.GetIntersectionPoint(ray, plane, out Vector3 intersection))
                    return;
                
                delta = intersection - previousPoint;

                // Keeps the grabbed point under the pointer: the new position is the start
                // position plus how far the intersection has moved from the first hit.
                rigidbody.MovePosition(intersection - hitPoint + originalPosition);
                rigidbody.AddForce(delta, ForceMode.VelocityChange);
                previousPoint = intersection;
                break;
            }

            case TouchState.EndTouch:
                if (touchId == touchingId)
                {
                    isHitting = false;
                    // The throw velocity is the last frame's movement per second, halved and
                    // turned by rotationOffset. For example, 0.1 units over 0.02 s gives 2.5 units
                    // per second.
                    rigidbody.AddForce(Quaternion.Euler(rotationOffset) * delta.normalized * delta.magnitude / Time.unscaledDeltaTime / 2, ForceMode.VelocityChange);
                    rigidbody.useGravity = useGravity;
                }
                break;
        }
    }
}
