/*
 * Turns screen touches into camera rays. On Awake the component wraps itself in an
 * EventSystemMiddleware, optionally inside a SingleTouchMiddleware, and registers the outer one.
 * For each touch it receives, it fires onPreTouchEvent, builds a ray from this camera, runs the
 * overridable HandleTouch, then fires onTouchEvent.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Camera))]
public class RaycastCamera : MonoBehaviour, ITouchHandler
{
    new Camera camera;
    public Camera Camera
    {
        get
        {
            if (camera == null)
            {
                camera = GetComponent<Camera>();
            }

            return camera;
        }
    }

    public EventSystem eventSystem;

    public TouchMiddleware middleware;
    [SerializeField]
    bool enforceSingleTouch;
    public event PreTouchCallbackHandler onPreTouchEvent;
    public event DragCallbackHandler onTouchEvent;

    protected virtual void Awake()
    {
        ITouchHandler result = this;
        // Each middleware is built around the previous handler, and the last one built is kept in
        // middleware and registered.
        result = middleware = (new EventSystemMiddleware(result, eventSystem));
        if (enforceSingleTouch)
        {
            result = middleware = (new SingleTouchMiddleware(result));
        }
        middleware.Register();
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDestroy()
    {
        if (middleware != null)
        {
            middleware.Unregister();
        }
    }

    void ITouchHandler.HandleTouch(Vector3 screenPoint, int touchId, TouchState state)
    {
        if (!isActiveAndEnabled)
        {
            return;
        }

        // Exceptions from pre-touch listeners are logged and swallowed so ray handling still runs;
        // onTouchEvent listeners are not guarded this way.
        try
        {
            if (onPreTouchEvent != null)
            {
                onPreTouchEvent(screenPoint, touchId, state);
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }

        Ray castedRay = Camera.ScreenPointToRay(screenPoint);

        HandleTouch(screenPoint, castedRay, touchId, state);

        if (onTouchEvent != null)
        {
            onTouchEvent(screenPoint, castedRay, touchId, state);
        }
    }

    /// <summary>
    /// Empty hook for subclasses, called with the ray before onTouchEvent fires.
    /// </summary>
    protected virtual void HandleTouch(Vector3 screenPoint, Ray castedRay, int touchId, TouchState state)
    {
        
    }

    protected virtual void OnDrawGizmos()
    {
    }
}
