/*
 * Scrolls the running belt's texture while the machine is in use. The IsUsing setter starts one
 * coroutine when use begins and stops it when use ends.
 */
using System.Collections;
using UnityEngine;

public class RunningMachineHandler : FarmFacilityHandler
{
    public MeshRenderer runningBelt;
    public float runningSpeed;
    Coroutine runningBeltCoroutine = null;

    public override bool IsUsing
    {
        get
        {
            return isUsing;
        }
        protected set
        {
            // Setting the same value again returns early, so a second coroutine is never started.
            if (value == isUsing)
                return;

            base.IsUsing = value;
            if (value)
            {
                if (runningBeltCoroutine == null)
                {
                    runningBeltCoroutine = StartCoroutine(RunRunningBelt());
                }
            }
            else
            {
                if (runningBeltCoroutine != null)
                {
                    StopCoroutine(runningBeltCoroutine);
                    runningBeltCoroutine = null;
                }
            }
        }
    }

    IEnumerator RunRunningBelt()
    {
        while (true)
        {
            var deltaTime = Time.deltaTime;
            // Renderer.material gives this renderer its own material copy, so only this belt
            // scrolls.
            var offset = runningBelt.material.mainTextureOffset;
            // Wraps into 0..1. A runningSpeed of 0.5 moves the texture half its height per second.
            offset.y = Mathf.Repeat(offset.y + runningSpeed * deltaTime, 1f);
            runningBelt.material.mainTextureOffset = offset;
            yield return null;
        }
    }
}
