using System;
using UnityEngine;

/// <summary>
/// Touching is set while the finger is down; StartOrEndMask marks the frame it went down or up,
/// so StartTouch is both bits and EndTouch the mask alone. Stationary and Modified are extra flags
/// above NormalStateMask.
/// </summary>
[Flags]
public enum TouchState
{
    NotTouching = 0,
    Touching = 1,
    StartOrEndMask = 2,
    StartTouch = Touching | StartOrEndMask,
    EndTouch = StartOrEndMask,
    NormalStateMask = Touching | StartOrEndMask,
    Stationary = 4,
    Modified = 8,
}

/// <summary>
/// What a hit callback did with a touch: anything but NonBlocked stops the hits behind it.
/// </summary>
public enum TouchHandledState
{
    NonBlocked,
    Blocked,
    Handled,
}

public interface ITouchHandler
{
    void HandleTouch(Vector3 screenPoint, int touchId, TouchState state);
}

public delegate void PreTouchCallbackHandler(Vector3 screenPoint, int touchId, TouchState state);

public delegate void DragCallbackHandler(Vector3 screenPoint, Ray ray, int touchId, TouchState state);

public enum GestureDirection
{
    Top,
    TopRight,
    Right,
    BottomRight,
    Bottom,
    BottomLeft,
    Left,
    TopLeft,
}
