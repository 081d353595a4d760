/*
 * Limits how many handlers may claim one touch dispatch. ReportHandled returns true for the first
 * MaxHandles calls after each TouchInputReceiver pre-handle event, which resets the count. It
 * subscribes on construction and unsubscribes when Enabled is set to false.
 */
using UnityEngine;

public class MultiTouchHandleBlocker
{
    private bool enabled;

    private int maxHandles;

    private int currentHandles;

    public MultiTouchHandleBlocker()
    {
        this.Enabled = true;
    }

    public int MaxHandles
    {
        get
        {
            return maxHandles;
        }

        set
        {
            maxHandles = value;
        }
    }

    public bool Enabled
    {
        get
        {
            return enabled;
        }

        set
        {
            if (enabled == value)
            {
                return;
            }

            if (enabled = value)
            {
                TouchInputReceiver.OnPreHandleTouch += PreTouch;
                currentHandles = 0;
            }
            else
            {
                TouchInputReceiver.OnPreHandleTouch -= PreTouch;
            }
        }
    }

    private void PreTouch()
    {
        currentHandles = 0;
    }

    public bool ReportHandled()
    {
        // With MaxHandles 1, the first call returns true and later ones false; the default of 0
        // refuses every call.
        return currentHandles++ < maxHandles;
    }
}
