/*
 * Rebuilds each touch's state from its own history, so events arrive per touch id as StartTouch,
 * Touching, EndTouch, then NotTouching, whatever start or end flags the input carried. It can also
 * drop NotTouching events.
 */
using UnityEngine;
using System.Collections.Generic;

public class TouchFixMiddleware : TouchMiddleware
{
    private readonly Dictionary<int, TouchState> lastStates;
    private bool blockNotTouching;

    public TouchFixMiddleware(ITouchHandler target) : base(target)
    {
        lastStates = new Dictionary<int, TouchState>();
    }

    #region Properties
    public bool BlockNotTouchingEvents
    {
        get { return blockNotTouching; }
        set { blockNotTouching = value; }
    }
    #endregion

    #region BaseTouchHandler implementation
    protected override void HandleTouch(Vector3 screenPoint, int touchId, TouchState state)
    {
        state = FixTouchState(touchId, state);

        // With BlockNotTouchingEvents on, an event whose fixed state is NotTouching never reaches
        // the target.
        if (!blockNotTouching || (state & TouchState.NormalStateMask) != TouchState.NotTouching)
            base.HandleTouch(screenPoint, touchId, state);
    }
    #endregion

    #region Touch handling
    /// <summary>
    /// Only the Touching bit of the input and the stored last state decide the result; flags
    /// outside NormalStateMask pass through unchanged. Example: for a new id, Touching gives
    /// StartTouch, Touching again gives Touching, and a state without Touching then gives EndTouch
    /// and afterwards NotTouching.
    /// </summary>
    protected TouchState FixTouchState(int touchId, TouchState state)
    {
        TouchState lastState;
        if (!lastStates.TryGetValue(touchId, out lastState))
            lastState = TouchState.NotTouching;

        TouchState otherStateFlags = (state & ~TouchState.NormalStateMask);
        bool wasTouching = (lastState & TouchState.Touching) == TouchState.Touching;
        bool isTouching = (state & TouchState.Touching) == TouchState.Touching;

        if (wasTouching)
            state = isTouching ? TouchState.Touching : TouchState.EndTouch;
        else
            state = isTouching ? TouchState.StartTouch : TouchState.NotTouching;

        // Stores the state without the extra flags, so those flags never affect the next
        // transition.
        lastStates[touchId] = state;
        return state | otherStateFlags;
    }
    #endregion
}
