/*
 * Limits how many touch events pass through per frame. A counter, reset by
 * TouchInputReceiver.OnPreHandleTouch before each frame's touches, lets only the first MaxTouches
 * events continue on to state fixing and the targets behind it.
 */
using UnityEngine;

public class SingleTouchMiddleware : TouchFixMiddleware
{
    private int maxTouches = 1;
    private int handledTouches;

    public SingleTouchMiddleware(ITouchHandler target) : base(target)
    {
    }

    #region Properties
    public int MaxTouches
    {
        get { return maxTouches; }
        set { maxTouches = value; }
    }
    #endregion

    #region Register/unregister
    public override void Register()
    {
        base.Register();

        // Subscribes the reset only once base registration has taken effect.
        if (Registered)
            TouchInputReceiver.OnPreHandleTouch += ResetTouch;
    }

    public override void Unregister()
    {
        base.Unregister();

        if (!Registered)
            TouchInputReceiver.OnPreHandleTouch -= ResetTouch;
    }
    #endregion

    #region Touch handling
    /// <summary>
    /// Example: with MaxTouches 1 and two fingers down, only the first touch reported this frame
    /// gets through; events over the limit never reach FixTouchState.
    /// </summary>
    protected override void HandleTouch(Vector3 screenPoint, int touchId, TouchState state)
    {
        if (handledTouches >= maxTouches)
            return;

        handledTouches++;
        base.HandleTouch(screenPoint, touchId, state);
    }

    private void ResetTouch()
    {
        handledTouches = 0;
    }
    #endregion
}
