/*
 * Defines the data for swipe gestures. A GesturePoint is one step with a direction and distance
 * limits. A Gesture is an ordered array of steps plus a callback, a time limit and two flags. Both
 * are serializable so they can be set up in the inspector, and the step detector reads steps by
 * index through GetGesturePoint and IsEnded and calls InvokeCallback on success.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public struct GesturePoint
{
    public GestureDirection direction;

    public float theshold;
    public float range;
    public float maxTheshold;

    /// <summary>
    /// The defaults chain: GesturePoint(Right) gives theshold 0.5, range 0.25 and maxTheshold 0.6,
    /// in units of the longer screen side.
    /// </summary>
    public GesturePoint(GestureDirection direction) : this(direction, 0.5f) { }

    public GesturePoint(GestureDirection direction, float theshold) : this(direction, theshold, theshold / 2f) { }

    public GesturePoint(GestureDirection direction, float theshold, float range) : this(direction, theshold, range, theshold * 1.2f) { }

    public GesturePoint(GestureDirection direction, float theshold, float range, float maxTheshold)
    {
        this.direction = direction;
        this.theshold = theshold;
        this.maxTheshold = maxTheshold;
        this.range = range;
    }
}

[Serializable]
public struct Gesture : IEquatable<Gesture>
{
    [SerializeField]
    GesturePoint[] points;
    [SerializeField]
    UnityEvent callback;
    [SerializeField]
    float waitTime;
    [SerializeField]
    bool handleOnRelease;
    [SerializeField]
    bool useCenterPoint;

    public Gesture(UnityEvent callback, bool handleOnRelease, params GesturePoint[] points)
    {
        this.callback = callback;
        this.points = points;
        // A wait time of float.MaxValue seconds means this gesture effectively never times out.
        this.waitTime = float.MaxValue;
        this.handleOnRelease = handleOnRelease;
        this.useCenterPoint = true;
    }

    public Gesture(UnityEvent callback, bool handleOnRelease, float waitTime, params GesturePoint[] points)
    {
        this.callback = callback;
        this.points = points;
        this.waitTime = waitTime;
        this.handleOnRelease = handleOnRelease;
        this.useCenterPoint = true;
    }

    public Gesture(UnityEvent callback, bool handleOnRelease, float waitTime, bool useCenterPoint, params GesturePoint[] points)
    {
        this.callback = callback;
        this.points = points;
        this.waitTime = waitTime;
        this.handleOnRelease = handleOnRelease;
        this.useCenterPoint = useCenterPoint;
    }


    public bool IsEnded(int index)
    {
        return index >= points.Length;
    }

    public bool GetGesturePoint(int index, out GesturePoint point)
    {
        // Negative indices read the first point.
        if (index < 0)
        {
            index = 0;
        }

        if (index >= points.Length)
        {
            // Past the end it returns false with a zero-filled point.
            point = new GesturePoint();
            return false;
        }

        point = points[index];
        return true;
    }

    public void InvokeCallback()
    {
        Debug.Log("Gesture Callback");
        callback.Invoke();
    }

    #region Properties and functions
    public bool HandleOnRelease
    {
        get
        {
            return handleOnRelease;
        }
    }

    public UnityEvent CallbackListener
    {
        get
        {
            return callback;
        }
    }

    public bool UseCenterPoint
    {
        get
        {
            return useCenterPoint;
        }
    }

    public bool IsOvertime(TimeSpan time)
    {
        // The comparison is strict: with waitTime 1.5, an elapsed 1.6 s is over time and exactly
        // 1.5 s is not.
        return time.TotalSeconds > waitTime;
    }
    #endregion

    #region override object type functions and equatable functions
    public override bool Equals(object obj)
    {
        return obj is Gesture && Equals((Gesture)obj);
    }

    public bool Equals(Gesture other)
    {
        // Arrays compare by reference, so two gestures whose separate point arrays have equal
        // contents are different dictionary keys.
        return points.Equals(other.points) && callback.Equals(other.callback);
    }

    public override int GetHashCode()
    {
        // Combines the same two fields as Equals, so equal gestures hash alike.
        var hashCode = 17;
        hashCode = hashCode * 23 + points.GetHashCode();
        hashCode = hashCode * 23 + callback.GetHashCode();
        return hashCode;
    }
    #endregion

}
